/*
 * Applies geometry and style changes to plotted items. Each method casts the interface it receives
 * to one concrete wrapper type and forwards the change to the style writer on the object that
 * wrapper holds. Positions, point lists and frame lists go through the converter before they reach
 * the writer. The wrappers themselves keep the unconverted values. Cached markers and locked
 * boundaries are removed from the editor before their geometry changes and added back afterwards.
 * Passing any other implementation of these interfaces makes the cast throw InvalidCastException.
 */
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class PositionTarget : EdgeColorizer
{
    private readonly IStyleWriter2 _writer;
    private readonly IValueConverter2 _converter;
    private readonly IGeometryEditor _editor;

    public PositionTarget( IStyleWriter2 writer, IValueConverter2 converter, IGeometryEditor editor )
    {
        _writer = writer;
        _converter = converter;
        _editor = editor;
    }

    void EdgeColorizer.SetMarkerPosition( IPlottedItem item, Vector32 position )
    {
        var marker = (SourceWrapper)item;
        // Cached markers are taken out of the editor's snap index before the move and put back
        // after it, so the index holds them at their new position.
        if( marker.GetIsCached() )
        {
            _editor.Remove( marker );
        }

        // The writer gets the converted position, but the marker stores the original one through
        // SetTarget, so later reads from the marker are in unconverted coordinates.
        Vector32 converted = _converter.Convert( position );
        _writer.SetPosition( marker.GetSource(), converted );
        marker.SetTarget( position );

        if( marker.GetIsCached() )
        {
            _editor.Add( marker );
        }
    }

    void EdgeColorizer.SetMarkerColor( IPlottedItem item, Color color )
    {
        var marker = (SourceWrapper)item;
        _writer.SetColor( marker.GetSource(), color );
    }

    void EdgeColorizer.SetMarkerColorValue( IPlottedItem item, ColorValue color )
    {
        var marker = (SourceWrapper)item;
        _writer.SetColorValue( marker.GetSource(), color );
    }

    void EdgeColorizer.SetMarkerSize( IPlottedItem item, PointSymbolSize size )
    {
        var marker = (SourceWrapper)item;
        _writer.SetSymbolSize( marker.GetSource(), size );
    }

    void EdgeColorizer.SetMarkerVisible( IPlottedItem item, bool visible )
    {
        var marker = (SourceWrapper)item;
        _writer.SetVisible( marker.GetSource(), visible );
    }

    void EdgeColorizer.SetBoundaryPoints( IActiveSelectionView view, ItemList points )
    {
        var boundary = (BoundaryData)view;
        // Conversion happens once before the branch, and both paths use the result. SetState is
        // given the unconverted points, so the boundary keeps the caller's coordinates.
        ItemList converted = _converter.ConvertItems( points );
        // Locked selections are taken out of the editor's index and put back around the same
        // update; unlocked ones are written directly.
        if( boundary.IsSelectionLocked() )
        {
            _editor.Remove( boundary );
            boundary.SetState( points );
            _writer.SetPoints( boundary.GetInner(), converted );
            _editor.Add( boundary );
            return;
        }

        boundary.SetState( points );
        _writer.SetPoints( boundary.GetInner(), converted );
    }

    void EdgeColorizer.SetBoundaryColor( IActiveSelectionView view, Color color )
    {
        var boundary = (BoundaryData)view;
        _writer.SetLineColor( boundary.GetInner(), color );
    }

    void EdgeColorizer.SetBoundaryThickness( IActiveSelectionView view, LineThickness thickness )
    {
        var boundary = (BoundaryData)view;
        _writer.SetLineThickness( boundary.GetInner(), thickness );
    }

    void EdgeColorizer.SetBoundaryVisible( IActiveSelectionView view, bool visible )
    {
        var boundary = (BoundaryData)view;
        _writer.SetVisible( boundary.GetInner(), visible );
    }

    void EdgeColorizer.SetFrames( IVisibleElement element, ReadOnlyFrameList frames )
    {
        // Follows the same split as the other setters: the adapter keeps the raw frames, and the
        // writer receives the converted ones.
        var adapter = (VisibilityAdapter)element;
        ReadOnlyFrameList converted = _converter.ConvertFrames( frames );
        adapter.SetPresenter( frames );
        _writer.SetFrames( adapter.GetContext(), converted );
    }

    /// <summary>
    /// The visible flag is written as the context's filled state; there is no separate show or hide
    /// call for frames.
    /// </summary>
    void EdgeColorizer.SetFramesVisible( IVisibleElement element, bool visible )
    {
        var adapter = (VisibilityAdapter)element;
        _writer.SetFilled( adapter.GetContext(), visible );
    }

    void EdgeColorizer.SetFramesColor( IVisibleElement element, Color color )
    {
        var adapter = (VisibilityAdapter)element;
        _writer.SetFillColor( adapter.GetContext(), color );
    }

    void EdgeColorizer.SetItemVisible( IVisibleColorItem item, bool visible )
    {
        // The visible flag is written as the item's highlighted state.
        var wrapper = (ItemWrapper)item;
        _writer.SetHighlighted( wrapper.GetItem(), visible );
    }

    /// <summary>
    /// Unlike the other members, this is a public method rather than an explicit interface
    /// implementation, so it can be called on a PositionTarget directly.
    /// </summary>
    public void SetLayerVisible( ILayerStyle style, bool visible )
    {
        var drawable = (AreaDrawable)style;
        _writer.SetColored( drawable.GetDrawable(), visible );
    }

    void EdgeColorizer.SetLabelText( ChildItem item, string text )
    {
        var label = (TextBoxWrapper)item;
        _writer.SetText( label.GetTextSource(), text );
    }

    void EdgeColorizer.SetLabelPosition( ChildItem item, Vector32 position )
    {
        var label = (TextBoxWrapper)item;
        // Label positions are converted like marker positions, but no label state is updated and
        // the editor is not involved.
        Vector32 converted = _converter.Convert( position );
        _writer.SetTextPosition( label.GetTextSource(), converted );
    }

    void EdgeColorizer.SetLabelVisible( ChildItem item, bool visible )
    {
        // The visible flag is written as the text source's bold state.
        var label = (TextBoxWrapper)item;
        _writer.SetBold( label.GetTextSource(), visible );
    }

    void EdgeColorizer.SetLabelColor( ChildItem item, Color color )
    {
        var label = (TextBoxWrapper)item;
        _writer.SetTextColor( label.GetTextSource(), color );
    }

    void EdgeColorizer.SetLabelSize( ChildItem item, TextSize size )
    {
        var label = (TextBoxWrapper)item;
        _writer.SetTextSize( label.GetTextSource(), size );
    }
}

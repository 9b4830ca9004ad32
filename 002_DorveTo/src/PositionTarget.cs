using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Forwards style edits to the writer; each method casts the interface argument to one concrete
/// wrapper, so any other implementation throws InvalidCastException.
/// </summary>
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
        // Cached markers are bracketed by BeginEdit/EndEdit so that the position write and
        // SetTarget count as one edit.
        if( marker.GetIsCached() )
        {
            _editor.BeginEdit( marker );
        }

        Vector32 converted = _converter.ConvertPosition( position );
        // The writer receives the converted position, while the marker keeps the unconverted
        // input.
        _writer.WriteMarkerPosition( marker.GetSource(), converted );
        marker.SetTarget( position );

        if( marker.GetIsCached() )
        {
            _editor.EndEdit( marker );
        }
    }

    void EdgeColorizer.SetMarkerColor( IPlottedItem item, Color color )
    {
        var marker = (SourceWrapper)item;
        _writer.WriteMarkerColor( marker.GetSource(), color );
    }

    void EdgeColorizer.SetMarkerColorValue( IPlottedItem item, ColorValue color )
    {
        var marker = (SourceWrapper)item;
        _writer.WriteMarkerColorValue( marker.GetSource(), color );
    }

    void EdgeColorizer.SetMarkerSize( IPlottedItem item, PointSymbolSize size )
    {
        var marker = (SourceWrapper)item;
        _writer.WriteMarkerSize( marker.GetSource(), size );
    }

    void EdgeColorizer.SetMarkerVisible( IPlottedItem item, bool visible )
    {
        var marker = (SourceWrapper)item;
        _writer.WriteMarkerVisible( marker.GetSource(), visible );
    }

    void EdgeColorizer.SetBoundaryPoints( IActiveSelectionView view, ItemList points )
    {
        var boundary = (BoundaryData)view;
        ItemList converted = _converter.ConvertPoints( points );
        // Locked selections get the same update wrapped in an edit bracket; unlocked ones are
        // written directly.
        if( boundary.IsSelectionLocked() )
        {
            _editor.BeginEdit( boundary );
            // The boundary stores the original points, and only the writer receives the converted
            // ones.
            boundary.SetPoints( points );
            _writer.WriteBoundaryPoints( boundary.GetShape(), converted );
            _editor.EndEdit( boundary );
            return;
        }

        boundary.SetPoints( points );
        _writer.WriteBoundaryPoints( boundary.GetShape(), converted );
    }

    void EdgeColorizer.SetBoundaryColor( IActiveSelectionView view, Color color )
    {
        var boundary = (BoundaryData)view;
        _writer.WriteBoundaryColor( boundary.GetShape(), color );
    }

    void EdgeColorizer.SetBoundaryThickness( IActiveSelectionView view, LineThickness thickness )
    {
        var boundary = (BoundaryData)view;
        _writer.WriteBoundaryThickness( boundary.GetShape(), thickness );
    }

    void EdgeColorizer.SetBoundaryVisible( IActiveSelectionView view, bool visible )
    {
        var boundary = (BoundaryData)view;
        _writer.WriteBoundaryVisible( boundary.GetShape(), visible );
    }

    void EdgeColorizer.SetFrames( IVisibleElement element, ReadOnlyFrameList frames )
    {
        var adapter = (VisibilityAdapter)element;
        ReadOnlyFrameList converted = _converter.ConvertFrames( frames );
        // As with markers and boundaries, the adapter keeps the unconverted frames and the writer
        // gets the converted copy.
        adapter.SetPresenter( frames );
        _writer.WriteFrames( adapter.GetContext(), converted );
    }

    void EdgeColorizer.SetFramesVisible( IVisibleElement element, bool visible )
    {
        var adapter = (VisibilityAdapter)element;
        _writer.WriteFramesVisible( adapter.GetContext(), visible );
    }

    void EdgeColorizer.SetFramesColor( IVisibleElement element, Color color )
    {
        var adapter = (VisibilityAdapter)element;
        _writer.WriteFramesColor( adapter.GetContext(), color );
    }

    void EdgeColorizer.SetItemVisible( IVisibleColorItem item, bool visible )
    {
        var wrapper = (ItemWrapper)item;
        _writer.WriteItemVisible( wrapper.GetItem(), visible );
    }

    public void SetLayerVisible( ILayerStyle style, bool visible )
    {
        var drawable = (AreaDrawable)style;
        _writer.WriteLayerVisible( drawable.GetShape(), visible );
    }

    void EdgeColorizer.SetLabelText( ChildItem item, string text )
    {
        var label = (TextBoxWrapper)item;
        _writer.WriteLabelText( label.GetTextSource(), text );
    }

    void EdgeColorizer.SetLabelPosition( ChildItem item, Vector32 position )
    {
        var label = (TextBoxWrapper)item;
        // Labels store nothing locally; only the converted position is written.
        Vector32 converted = _converter.ConvertPosition( position );
        _writer.WriteLabelPosition( label.GetTextSource(), converted );
    }

    void EdgeColorizer.SetLabelVisible( ChildItem item, bool visible )
    {
        var label = (TextBoxWrapper)item;
        _writer.WriteLabelVisible( label.GetTextSource(), visible );
    }

    void EdgeColorizer.SetLabelColor( ChildItem item, Color color )
    {
        var label = (TextBoxWrapper)item;
        _writer.WriteLabelColor( label.GetTextSource(), color );
    }

    void EdgeColorizer.SetLabelSize( ChildItem item, TextSize size )
    {
        var label = (TextBoxWrapper)item;
        _writer.WriteLabelSize( label.GetTextSource(), size );
    }
}

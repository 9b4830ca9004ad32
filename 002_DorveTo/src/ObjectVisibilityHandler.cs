/// <summary>
/// Implements DrawingLayer by taking each interface argument as a specific wrapper type, unwrapping
/// the inner object, and passing it with the flag to the matching IStyleWriter2 call. Each method
/// casts to one concrete wrapper, so an argument of any other implementation throws
/// InvalidCastException. The class keeps no state beyond the writer.
/// </summary>
sealed class ObjectVisibilityHandler : DrawingLayer
{
    readonly IStyleWriter2 styleWriter;

    public ObjectVisibilityHandler( IStyleWriter2 styleWriter ) => 
        this.styleWriter = styleWriter;

    /// <summary>
    /// The item must be a SourceWrapper; GetSource supplies what the writer acts on.
    /// </summary>
    void DrawingLayer.SetVisible( IPlottedItem item, bool value ) => 
        styleWriter.SetVisible( ( ( SourceWrapper ) item ).GetSource(), value );

    /// <summary>
    /// The view must be a BoundaryData.
    /// </summary>
    void DrawingLayer.SetVisible( IActiveSelectionView view, bool value ) => 
        styleWriter.SetVisible( ( ( BoundaryData ) view ).GetInner(), value );

    /// <summary>
    /// The element must be a VisibilityAdapter; its context is what gets written.
    /// </summary>
    void DrawingLayer.SetVisible( IVisibleElement element, bool value ) => 
        styleWriter.SetVisible( ( ( VisibilityAdapter ) element ).GetContext(), value );

    /// <summary>
    /// The item must be an ItemWrapper.
    /// </summary>
    void DrawingLayer.SetVisible( IVisibleColorItem item, bool value ) => 
        styleWriter.SetVisible( ( ( ItemWrapper ) item ).GetItem(), value );

    void DrawingLayer.SetLocked( IPlottedItem item, bool value ) => 
        styleWriter.SetLocked( ( ( SourceWrapper ) item ).GetSource(), value );

    void DrawingLayer.SetLocked( IActiveSelectionView view, bool value ) => 
        styleWriter.SetLocked( ( ( BoundaryData ) view ).GetInner(), value );

    void DrawingLayer.SetSelected( IVisibleElement element, bool value ) => 
        styleWriter.SetLocked( ( ( VisibilityAdapter ) element ).GetContext(), value );

    void DrawingLayer.SetSelected( IPlottedItem item, bool value ) => 
        styleWriter.SetSelected( ( ( SourceWrapper ) item ).GetSource(), value );

    void DrawingLayer.SetSelected( IActiveSelectionView view, bool value ) => 
        styleWriter.SetSelected( ( ( BoundaryData ) view ).GetInner(), value );

    /// <summary>
    /// The item must be a TextBoxWrapper.
    /// </summary>
    void DrawingLayer.SetLocked( ChildItem item, bool value ) => 
        styleWriter.SetSelected( ( ( TextBoxWrapper ) item ).GetTextSource(), value );

    /// <summary>
    /// The style must be an AreaDrawable.
    /// </summary>
    void DrawingLayer.SetLocked( ILayerStyle style, bool value ) => 
        styleWriter.SetSelected( ( ( AreaDrawable ) style ).GetDrawable(), value );
}

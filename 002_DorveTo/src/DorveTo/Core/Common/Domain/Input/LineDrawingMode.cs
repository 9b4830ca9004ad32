namespace DorveTo.Core.Common.Domain.Input
{
    /// <summary>
    /// Modifier that changes how points snap while a line is drawn.
    /// </summary>
    enum LineDrawingMode
    {
        /// <summary>
        /// Delivers the free mode of drawing lines.
        /// </summary>
        Free,

        /// <summary>
        /// Modifies the drawing mode in a way to recognise the arcs naturally
        /// during lines drawing.
        /// </summary>
        Arc,

        /// <summary>
        /// Guides the cursor along a breakline
        /// </summary>
        GuidedBreakline
    }
}

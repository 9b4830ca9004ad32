/*
 * Horizontal scroll state: the owning ScrollViewer, the offset, and the viewport and extent
 * widths, with no vertical fields.
 */
namespace Fluent
{
    using System.Windows.Controls;

    internal class ScrollData
    {
        internal ScrollViewer ScrollOwner;
        internal double OffsetX;
        internal double ViewportWidth;
        internal double ExtentWidth;
    }
}

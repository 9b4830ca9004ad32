/*
 * COM-visible callback that receives a ribbon control's size before and after a change.
 */
namespace Fluent.Extensibility
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IRibbonSizeChangedSink
    {
        void OnSizePropertyChanged(RibbonControlSize previous, RibbonControlSize current);
    }
}

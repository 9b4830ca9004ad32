/*
 * COM-visible handler signature for dismissing a popup, taking the sender and a
 * DismissPopupEventArgs.
 */
namespace Fluent
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public delegate void DismissPopupEventHandler(object sender, DismissPopupEventArgs e);
}

using DorveTo.Vs.WPF.View.ProfileLine;

namespace DorveTo.Vs.WPF.View.Ribbon
{
    /// <summary>
    /// Hands out the parts of the main window that services draw from, such as the profile view.
    /// </summary>
    public interface IMainViewComponentService
    {
        /// <summary>Null while the main window has no middle view.</summary>
        ProfileLineView? GetProfileLineView();
    }
}

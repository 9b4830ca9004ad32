/*
 * A recent-path entry for a local file system path, displayed by its file name and described by
 * its full path.
 */
using System.IO;
using DorveTo.Core.Common.Domain.RecentPath;

namespace DorveTo.Core.WPF.ViewModel
{
    internal class RecentLocalPath : RecentPath
    {
        private string _fullPath;

        public RecentLocalPath(string fullPath)
        {
            this.FullPath = fullPath;
            // ShortName is computed only here, so changing FullPath later leaves it stale. For
            // example, "C:\work\app.sln" gives "app.sln", and a path ending in a separator gives
            // "".
            this.ShortName = Path.GetFileName(fullPath);
        }

        public string FullPath
        {
            get => _fullPath;
            set => _fullPath = value;
        }

        public override string FullDescription => this.FullPath;
    }
}

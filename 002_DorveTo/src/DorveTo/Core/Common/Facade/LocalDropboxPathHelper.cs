/*
 * Converts between local paths inside a Dropbox folder and root-relative paths in three forms:
 * '/'-separated for the Dropbox API, '\'-separated for display, and RAW forms that keep the
 * original separators. Most conversions first check the path with PathIsInRootDirectory and return
 * null when it lies outside the root. The class also reads the local root id from the folder's
 * .dropbox metadata, builds a DropboxDirectoryInfo from a connection, and estimates download
 * progress from the .dropbox.cache folder.
 */
using System;
using System.IO;
using System.Xml;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Storage;

namespace DorveTo.Core.Common.Facade
{
    /// <summary>
    /// Helper for dealing with the <see cref="DropboxConnection"/>.
    /// </summary>
    /// <remarks>
    /// The '_RAW' suffix on some method names denotes that the
    /// method returns a RAW project-id-relative Dropbox path.
    /// By default, we want you to avoid using these methods in project code because they could accidentally
    /// leak project-sensitive information if the data is passed around beyond local stuff.
    /// If you do use them, make sure to understand what's going on, because they are super useful just to debug
    /// and figure out what's going on in the depths of synchronization and offline storage.
    /// </remarks>
    internal static class LocalDropboxPathHelper
    {
        /// <summary>
        /// "C:\Users\name\Dropbox\.dropbox" contains an encoded json which stores all kinds of metadata such as
        /// the unencrypted local id for this local dropbox. Without changing state of this file, we can
        /// use this to determine where files have been added to the Dropbox when downloading.
        /// </summary>
        public static string GetLocalRootId(string localDropboxRootDirectory)
        {
            var jsonOrig = File.ReadAllText(Path.Combine(localDropboxRootDirectory, ".dropbox"));
            Console.WriteLine("jsonOrig =");

            // Json.NET needs a named root element here so that a JSON object with several
            // top-level properties still forms a single XML document.
            var jsonObj = JsonConvert.DeserializeXmlNode(jsonOrig, "dummy_root");

            // The document's only child is the dummy_root wrapper, so the inner loop visits the
            // top-level JSON properties. The text of the first one named root_ns is returned.
            var node1s = jsonObj.ChildNodes;
            foreach (XmlNode node1 in node1s)
            {
                var node2s = node1.ChildNodes;
                foreach (XmlNode node2 in node2s)
                {
                    if (node2.Name == "root_ns")
                    {
                        var localRootId = node2.InnerText;
                        return localRootId;
                    }
                }
            }

            // Returns null when no root_ns property is found.
            return default;
        }

        /// <returns>A path like '/My Project/offline test media storage/2000-02-01_code A.psx'</returns>
        public static string GetLocalPathForDropboxRelativeToRootPath(string localDropboxRootDirectoryFullName,
            string dropboxRelativeToRootPath)
        {
            // Leading separators are removed because Path.Combine returns a rooted second argument
            // unchanged and drops the root directory. For example, root "C:\Dropbox" and "/My
            // Project/a.psx" give "C:\Dropbox\My Project\a.psx".
            dropboxRelativeToRootPath = dropboxRelativeToRootPath.TrimStart(new[] { '/', '\\' });
            dropboxRelativeToRootPath = dropboxRelativeToRootPath.Replace('/', '\\');

            var localDropboxStorageFullName = Path.Combine(localDropboxRootDirectoryFullName, dropboxRelativeToRootPath);
            return localDropboxStorageFullName;
        }


        /// <summary>
        /// Yields a '/'-separated path that always starts with '/'. For root "C:\Dropbox",
        /// "C:\Dropbox\Proj\a.psx" gives "/Proj/a.psx", and the root itself gives "/".
        /// </summary>
        public static string GetDropboxRelativeToRootPathForLocalPath(string dropboxRootDirectory, string localPath)
        {
            if (!PathIsInRootDirectory(dropboxRootDirectory, localPath))
            {
                return null;
            }

            // The prefix is cut by the root's length, which is sound only because
            // PathIsInRootDirectory has just confirmed it. The casing of the local path is kept.
            var dropboxRelativeToRootPath = localPath.Substring(dropboxRootDirectory.Length).Replace('\\', '/');
            if (dropboxRelativeToRootPath == string.Empty || dropboxRelativeToRootPath[0] != '/')
            {
                dropboxRelativeToRootPath = dropboxRelativeToRootPath.Insert(0, "/");
            }

            return dropboxRelativeToRootPath;
        }

        /// <summary>
        /// Same steps as the API form, but normalised to '\' with a leading '\', for showing to the
        /// user.
        /// </summary>
        public static string GetDropboxRelativeToRootPathForLocalPathForDisplay(string dropboxRootDirectory,
            string localPath)
        {
            if (!PathIsInRootDirectory(dropboxRootDirectory, localPath))
            {
                return null;
            }

            var dropboxRelativeToRootPath = localPath.Substring(dropboxRootDirectory.Length).Replace('/', '\\');
            if (dropboxRelativeToRootPath == string.Empty || dropboxRelativeToRootPath[0] != '\\')
            {
                dropboxRelativeToRootPath = dropboxRelativeToRootPath.Insert(0, "\\");
            }

            return dropboxRelativeToRootPath;
        }

        /// <summary>
        /// No root is stripped here; the given relative path only has its separators changed to
        /// '\', with a leading '\' added if needed.
        /// </summary>
        public static string GetDropboxRelativeToRootPathForRelativePathForDisplay(string dropboxRelativePathRaw)
        {
            var dropboxRelativeToRootPath = dropboxRelativePathRaw.Replace('/', '\\');
            if (dropboxRelativeToRootPath == string.Empty || dropboxRelativeToRootPath[0] != '\\')
            {
                dropboxRelativeToRootPath = dropboxRelativeToRootPath.Insert(0, "\\");
            }

            return dropboxRelativeToRootPath;
        }

        /// <summary>
        /// For example, root "C:\Drop" does not contain "C:\Dropbox\a", because the character after
        /// the prefix is 'b'. It does contain "C:\Drop\a" and "C:\Drop" itself. A null root always
        /// gives false.
        /// </summary>
        public static bool PathIsInRootDirectory(string dropboxRootDirectory, string localPath)
        {
            if (dropboxRootDirectory != null)
            {
                // The match is a case-insensitive prefix test on the raw strings under the current
                // culture that must end at a path separator or the end of the path. It does not normalise.
                return localPath.StartsWith(dropboxRootDirectory, StringComparison.CurrentCultureIgnoreCase)
                       && (localPath.Length <= dropboxRootDirectory.Length
                           || dropboxRootDirectory.EndsWith("\\") || dropboxRootDirectory.EndsWith("/")
                           || localPath[dropboxRootDirectory.Length] == '\\'
                           || localPath[dropboxRootDirectory.Length] == '/');
            }

            return false;
        }


        /// <summary>
        /// Rebuilds the path from the top down, looking up each directory by name in its parent to
        /// get the on-disk casing. The drive root's name is used as is. A directory that cannot be
        /// found makes the [0] index throw.
        /// </summary>
        private static string GetProperDirectoryCapitalization(DirectoryInfo dirInfo)
        {
            var parentDirInfo = dirInfo.Parent;
            if (parentDirInfo == null)
                return dirInfo.Name;

            var parentName = GetProperDirectoryCapitalization(parentDirInfo);
            var actualCasedDirName = parentDirInfo.GetDirectories(dirInfo.Name)[0].Name;
            return Path.Combine(parentName, actualCasedDirName);
        }

        private static string GetProperFilePathCapitalization(string filename)
        {
            FileInfo fileInfo = new FileInfo(filename);

            var dirInfo = fileInfo.Directory;

            var properCasedDirectory = GetProperDirectoryCapitalization(dirInfo);
            // The file name is used as a search pattern in its directory, and the first match
            // supplies the stored casing.
            var actualCasedFileName = dirInfo.GetFiles(fileInfo.Name)[0].Name;
            return Path.Combine(properCasedDirectory, actualCasedFileName);
        }

        #region Dropbox API external methods

        /// <summary>
        /// Unlike the API and display forms, separators are left as found. Only a leading '\' is
        /// ensured, so "C:\Dropbox\Proj/a" gives "\Proj/a".
        /// </summary>
        public static string GetRelativeToRootPathForLocalPath_RAW(string dropboxRootDirectory, string localPath)
        {
            if (!PathIsInRootDirectory(dropboxRootDirectory, localPath))
            {
                return null;
            }

            var rootRelativePath = localPath.Substring(dropboxRootDirectory.Length);
            if (rootRelativePath == string.Empty || rootRelativePath[0] != '\\')
            {
                rootRelativePath = rootRelativePath.Insert(0, "\\");
            }

            return rootRelativePath;
        }

        public static string GetLocalPathForRelativeToRootPath_RAW(string localDropboxRootDirectoryFullName,
            string dropboxRelativeToRootPath)
        {
            // Leading separators are stripped for the same Path.Combine reason as above, but '/'
            // inside the path is not converted.
            dropboxRelativeToRootPath = dropboxRelativeToRootPath.TrimStart(new[] { '/', '\\' });
            var path = Path.Combine(localDropboxRootDirectoryFullName, dropboxRelativeToRootPath);
            return path;
        }

        /// <summary>
        /// Only the separators are normalised, with no root check. An empty input becomes "/".
        /// </summary>
        public static string GetRelativeToRootPathForRelativePathForDropboxApi(string dropboxRelativePath)
        {
            var dropboxPath = dropboxRelativePath.Replace('\\', '/');
            if (dropboxPath == string.Empty || dropboxPath[0] != '/')
            {
                dropboxPath = dropboxPath.Insert(0, "/");
            }

            return dropboxPath;
        }

        #endregion

        public static DropboxDirectoryInfo CreateDropboxDirectoryInfo(
            DropboxConnection dropboxConnection,
            string dropboxDirectoryRelativeToRootName)
        {
            if (dropboxConnection != null)
            {
                // A null request selects the home directory. A requested directory is kept only if
                // it exists on local disk under the root; otherwise the home directory is used. A
                // null connection gives null.
                var dropboxDirName = dropboxDirectoryRelativeToRootName == null
                    ? dropboxConnection.DropboxHomeDirectoryRelativeToRootName
                    : Directory.Exists(
                        GetLocalPathForRelativeToRootPath_RAW(dropboxConnection.DropboxRootDirectoryFullName,
                            dropboxDirectoryRelativeToRootName))
                        ? dropboxDirectoryRelativeToRootName
                        : dropboxConnection.DropboxHomeDirectoryRelativeToRootName;

                return new DropboxDirectoryInfo
                    {
                        DropboxRootDirectoryFullName = dropboxConnection.DropboxRootDirectoryFullName,
                        DropboxDirectoryRelativeToRootName = dropboxDirName,
                        DropboxHomeDirectoryRelativeToRootName = dropboxConnection.DropboxHomeDirectoryRelativeToRootName,
                        DropboxAccountType = dropboxConnection.AccountType
                    };
            }

            return null;
        }

        public static Tuple<long, long> GetDownloadProgress(
            string localDropboxRootDirectoryFullName,
            string fileFullName)
        {
            long total = default;
            long downloaded = default;

            // The file's size is read up front, so a missing file throws here.
            var desired = FileUtilities.GetFileId(fileFullName);
            var fileSize = new FileInfo(fileFullName).Length;
            total = fileSize;
            // Each early return reports the file as complete, with both items equal to its size.
            if (desired > 0)
                return new Tuple<long, long>(total, total);

            if (string.IsNullOrEmpty(localDropboxRootDirectoryFullName))
                return new Tuple<long, long>(total, total);

            var ccLocalDropboxStorageFullName =
                Path.Combine(localDropboxRootDirectoryFullName, ".dropbox.cache");

            if (!Directory.Exists(ccLocalDropboxStorageFullName))
                return new Tuple<long, long>(total, total);

            var cachedFiles = Directory.EnumerateFiles(ccLocalDropboxStorageFullName);
            foreach (var cachedFile in cachedFiles)
                try
                {
                    var cachedFileInfo = new FileInfo(cachedFile);
                    // Only cache files exactly as large as the target are counted. A cache file
                    // that fails to read is skipped.
                    if (cachedFileInfo.Length != total)
                        continue;

                    var current = FileUtilities.GetFileId(cachedFile);
                    downloaded += current;
                }
                catch (Exception)
                {
                }

            // The sum is capped one byte short of the total, so the cache path never reports
            // completion. For example, a total of 1000 with a sum of 1500 gives (999, 1000).
            downloaded = Math.Min(total - 1, downloaded);
            return new Tuple<long, long>(downloaded, total);
        }
    }
}

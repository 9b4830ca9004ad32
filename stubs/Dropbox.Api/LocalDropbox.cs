// Stand-in for Dropbox.Api, which no registry serves: the store behind it. No outside host is
// reached. The Dropbox that the calls work on is a folder of this machine, named by the setting
// DROPBOX_STANDIN_FOLDER (an environment variable; by default "DropboxStandIn" under the local
// application data folder). Files and folders are those of that folder; shared folders and their
// members are kept in one text file beside them (.standin/shares.txt). The signed-in account is
// the one whose e-mail the access token carries (see PKCEOAuthFlow).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dropbox.Api
{
    /// <summary>The local folder that stands for Dropbox, and the shares kept beside its files.</summary>
    internal static class LocalDropbox
    {
        public const string FolderSetting = "DROPBOX_STANDIN_FOLDER";
        public const string TeamSetting = "DROPBOX_STANDIN_TEAM";
        private const string TokenPrefix = "standin-token:";
        private static readonly object Gate = new object();

        public static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable(FolderSetting);
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DropboxStandIn");
                }
                Directory.CreateDirectory(root);
                return root;
            }
        }

        private static string SharesFile => Path.Combine(Root, ".standin", "shares.txt");

        public static string TokenFor(string email) => TokenPrefix + email;

        /// <summary>The e-mail that a token carries; null for a token this stand-in did not give.</summary>
        public static string EmailOf(string token)
        {
            if (token == null || !token.StartsWith(TokenPrefix, StringComparison.Ordinal))
            {
                return null;
            }
            var email = token.Substring(TokenPrefix.Length);
            return email.Contains("@") ? email : null;
        }

        public static string IdOf(string prefix, string text)
        {
            using (var sha = SHA1.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text.ToLowerInvariant()));
                return prefix + string.Concat(hash.Take(8).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Maps a Dropbox path ("/a/b", "" for the root) to the local path.</summary>
        public static string ToLocal(string path)
        {
            var relative = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            if (relative.Split('/').Any(p => p == ".."))
            {
                throw new ArgumentException("The path leaves the Dropbox folder: " + path);
            }
            return relative.Length == 0 ? Root : Path.Combine(Root, relative.Replace('/', Path.DirectorySeparatorChar));
        }

        public static string Normalize(string path)
        {
            var relative = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            return relative.Length == 0 ? string.Empty : "/" + relative.ToLowerInvariant();
        }

        public static string Display(string path)
        {
            var relative = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            return relative.Length == 0 ? string.Empty : "/" + relative;
        }

        /// <summary>One shared folder: its id, path, owner and the members added to it.</summary>
        internal sealed class Share
        {
            public string Id;
            public string Path;
            public string Owner;
            public readonly List<KeyValuePair<string, string>> Members = new List<KeyValuePair<string, string>>();

            public string LevelOf(string email)
            {
                if (string.Equals(email, Owner, StringComparison.OrdinalIgnoreCase))
                {
                    return "owner";
                }
                return Members.Where(m => string.Equals(m.Key, email, StringComparison.OrdinalIgnoreCase))
                    .Select(m => m.Value).FirstOrDefault();
            }
        }

        public static List<Share> LoadShares()
        {
            lock (Gate)
            {
                var shares = new List<Share>();
                if (!File.Exists(SharesFile))
                {
                    return shares;
                }
                Share current = null;
                foreach (var line in File.ReadAllLines(SharesFile))
                {
                    var parts = line.Split('\t');
                    if (parts[0] == "share" && parts.Length == 4)
                    {
                        current = new Share { Id = parts[1], Path = parts[2], Owner = parts[3] };
                        shares.Add(current);
                    }
                    else if (parts[0] == "member" && parts.Length == 3 && current != null)
                    {
                        current.Members.Add(new KeyValuePair<string, string>(parts[1], parts[2]));
                    }
                }
                return shares;
            }
        }

        public static void SaveShares(IEnumerable<Share> shares)
        {
            lock (Gate)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(SharesFile));
                var lines = new List<string>();
                foreach (var share in shares)
                {
                    lines.Add(string.Join("\t", "share", share.Id, share.Path, share.Owner));
                    lines.AddRange(share.Members.Select(m => string.Join("\t", "member", m.Key, m.Value)));
                }
                File.WriteAllLines(SharesFile, lines);
            }
        }

        /// <summary>Runs a change on the shares and writes them back.</summary>
        public static T Update<T>(Func<List<Share>, T> change)
        {
            lock (Gate)
            {
                var shares = LoadShares();
                var result = change(shares);
                SaveShares(shares);
                return result;
            }
        }

        /// <summary>The share whose folder is the path itself, or null.</summary>
        public static Share ShareAt(IEnumerable<Share> shares, string path)
        {
            var normalized = Normalize(path);
            return shares.FirstOrDefault(s => s.Path == normalized);
        }

        /// <summary>The nearest share above the path, or null.</summary>
        public static Share ShareAbove(IEnumerable<Share> shares, string path)
        {
            var normalized = Normalize(path);
            return shares.Where(s => s.Path.Length > 0 && normalized.StartsWith(s.Path + "/", StringComparison.Ordinal))
                .OrderByDescending(s => s.Path.Length).FirstOrDefault();
        }
    }
}

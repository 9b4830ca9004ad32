using System;
using System.IO;

/// <summary>
/// Compares file system paths as Windows does: whole and case-insensitive, with no regard to a
/// trailing separator.
/// </summary>
internal static class PathHelper
{
    public static string NormalizeFolder(string path)
    {
        return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    }

    public static bool PathEquals(string first, string second)
    {
        if (first == null || second == null)
        {
            return first == second;
        }
        return string.Equals(NormalizeFolder(first), NormalizeFolder(second), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True when the path lies inside the root folder, or is the root itself when allowEqual is set.
    /// A path that only starts with the root's name ("C:\ab" for the root "C:\a") is not inside it.
    /// </summary>
    public static bool IsSubPathOf(string path, string root, bool allowEqual)
    {
        if (path == null || root == null)
        {
            return false;
        }
        string normalizedPath = NormalizeFolder(path);
        string normalizedRoot = NormalizeFolder(root);
        if (string.Equals(normalizedPath, normalizedRoot, StringComparison.OrdinalIgnoreCase))
        {
            return allowEqual;
        }
        return normalizedPath.StartsWith(normalizedRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// True when a file can be written in the folder: a probe file is made there and deleted on
    /// close. A missing or read-only folder gives false.
    /// </summary>
    public static bool IsAccessGranted(string folder)
    {
        try
        {
            using (File.Create(Path.Combine(folder, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
            {
            }
            return true;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
        catch (IOException)
        {
            return false;
        }
    }

    /// <summary>
    /// Creates the folder when it does not exist yet, and gives back its path.
    /// </summary>
    public static string EnsureFolder(string path)
    {
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// The path's root followed by each folder and the file name, e.g. C:\a\b\f.txt gives
    /// [C:, a, b, f.txt].
    /// </summary>
    public static string[] SplitPath(string path)
    {
        string root = Path.GetPathRoot(path) ?? string.Empty;
        string[] rest = path.Substring(root.Length).Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
        string[] segments = new string[rest.Length + 1];
        segments[0] = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        rest.CopyTo(segments, 1);
        return segments;
    }
}

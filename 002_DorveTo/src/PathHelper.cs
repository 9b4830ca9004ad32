using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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

    /// <summary>
    /// The path without its trailing separator, as a drive is shown: "D:\" gives "D:".
    /// </summary>
    public static string GetDisplayPath(string path)
    {
        return path?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    }

    /// <summary>
    /// The characters of the path that no path may hold, each once; none for an empty path.
    /// </summary>
    public static IReadOnlyCollection<char> FindInvalidPathChars(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return new List<char>();
        }
        return path.Intersect(Path.GetInvalidPathChars()).ToList();
    }

    /// <summary>
    /// True for a full path (with its drive or share) that the file system accepts.
    /// </summary>
    public static bool IsValidPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !Path.IsPathRooted(path))
        {
            return false;
        }
        try
        {
            Path.GetFullPath(path);
            return true;
        }
        catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the path itself when no file or folder stands there, else the first free path made
    /// by appending a counter: "Survey", then "Survey(1)", "Survey(2)".
    /// </summary>
    public static string GetUniqueDirectoryPath(string path)
    {
        var result = path;
        for (var counter = 1; Directory.Exists(result) || File.Exists(result); counter++)
        {
            result = path + "(" + counter + ")";
        }

        return result;
    }
}

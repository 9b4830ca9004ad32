using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

/// <summary>
/// Collection of utility methods to work with file and directory on file system
/// </summary>
internal static class FileUtilities
{
    /// <summary>
    /// Filled lazily without a lock; concurrent first calls may each build a set, and the last one
    /// written wins, with the same contents.
    /// </summary>
    private static HashSet<char> _invalidFileNameChars;

    private static HashSet<char> GetInvalidFileNameChars()
    {
        var chars = _invalidFileNameChars;

        if (chars == null)
        {
            chars = new HashSet<char>(Path.GetInvalidFileNameChars());
            _invalidFileNameChars = chars;
        }

        return chars;
    }

    public static bool IsFileLocked(string path)
    {
        var file = new FileInfo(path);
        if (!file.Exists)
        {
            return false;
        }

        FileStream stream = null;
        try
        {
            // Exclusive read-write open: any sharing conflict raises IOException, which is
            // reported as locked.
            stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        }
        catch (IOException)
        {
            // the file is unavailable because it is:
            // still being written to
            // or being processed by another thread
            // or does not exist (has already been processed)
            return true;
        }
        finally
        {
            stream?.Close();
        }

        //file is not locked
        return false;
    }

    /// <summary>
    /// async void: callers cannot await or observe completion, and the method returns at the first
    /// await.
    /// </summary>
    public static async void DeleteFileWithRetries(string fullPath, int numberOfRetries)
    {
        if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
        {
            return;
        }

        var retry = true;

        while (retry)
        {
            try
            {
                File.Delete(fullPath);

                retry = false;
            }
            catch (Exception)
            {
                // Waits one second between attempts; numberOfRetries 3 gives at most 3 delete
                // attempts, and 0 or less still tries once.
                await Task.Delay(1000);

                if (--numberOfRetries <= 0)
                {
                    retry = false;
                }
            }
        }
    }

    /// <summary>
    /// Gets the characters of the name that are not allowed in a file name
    /// </summary>
    public static IReadOnlyCollection<char> FindInvalidChars(string name, bool allowDots)
    {
        if (string.IsNullOrEmpty(name))
        {
            return new List<char>();
        }

        // Copied so that adding '.' does not change the shared cached set.
        var invalidChars = new HashSet<char>(GetInvalidFileNameChars());
        if (!allowDots)
        {
            invalidChars.Add('.');
        }

        var found = new HashSet<char>();
        foreach (var character in name)
        {
            if (invalidChars.Contains(character))
            {
                found.Add(character);
            }
        }

        // Each invalid character is reported once, however often it occurs.
        return found;
    }

    /// <summary>
    /// Checks to see if a file exists, and if it does, it finds a free name by appending a counter
    /// to the name.
    /// </summary>
    public static string GetUniqueFilePath(
        string basePath,
        string[] extensions)
    {
        var basePathResult = basePath;

        if (!File.Exists(basePath))
        {
            return basePathResult;
        }

        // Counting starts at 1, so "a.txt" becomes "a(1).txt", then "a(2).txt"; nothing reserves
        // the name, so another writer can take it after the check.
        var fileUnique = false;
        var extensionValue = 1;
        var fileDirectory = Path.GetDirectoryName(basePath);
        var baseName = GetBaseFileName(basePath, extensions);
        var extension = GetMatchingExtension(basePath, extensions);
        while (fileUnique == false)
        {
            var testName = baseName + "(" + extensionValue + ")" + extension;
            basePathResult = Path.Combine(fileDirectory, testName);

            fileUnique = !File.Exists(basePathResult);
            extensionValue++;
        }

        return basePathResult;
    }

    public static string GetMatchingExtension(string path, string[] extensions)
    {
        var fileName = Path.GetFileName(path);

        if (fileName == null)
        {
            return null;
        }

        // Lets multi-part extensions such as ".tar.gz" be matched whole; the first matching entry
        // wins, so list longer ones first.
        foreach (var extension in extensions)
        {
            if (fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                return extension;
            }
        }

        // Falls back to the last extension when no listed one matches.
        return Path.GetExtension(path);
    }

    public static string GetBaseFileName(string path, string[] extensions)
    {
        var fileName = Path.GetFileName(path);

        if (fileName == null)
        {
            return null;
        }

        foreach (var str in extensions)
        {
            if (fileName.EndsWith(str, StringComparison.OrdinalIgnoreCase))
            {
                var len = fileName.Length - str.Length;

                return fileName.Substring(0, len);
            }
        }

        return Path.GetFileNameWithoutExtension(path);
    }

    public static void CopyStreamToFile(FileStream source, string targetPath)
    {
        // Rewinds the source so the whole stream is copied however much was read before.
        source.Position = 0L;

        // Create truncates an existing target, so no old bytes remain past the copied data.
        using (var target = new FileStream(targetPath, FileMode.Create, FileAccess.Write))
        {
            source.CopyTo(target);
        }
    }

    public static async Task CopyStreamToFileAsync(FileStream source, string targetPath)
    {
        source.Position = 0L;

        using (var target = new FileStream(targetPath, FileMode.Create, FileAccess.Write))
        {
            await source.CopyToAsync(target);
        }
    }

    /// <summary>
    /// Gets the file system index of the file, or 0 if it cannot be read
    /// </summary>
    public static long GetFileId(string path)
    {
        uint high;
        var low = NativeFileInfo2.GetFileIndex(path, out high);

        // uint.MaxValue from the native call means failure, and 0 is returned instead.
        if (low == uint.MaxValue)
        {
            return 0L;
        }

        // Joins the two halves: high 1 and low 2 give 4294967298.
        return (long)high << 32 | low;
    }
}

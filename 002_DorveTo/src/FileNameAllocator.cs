/*
 * Hands out file paths that neither exist on disk nor are already reserved, adding a counter to
 * the base name when the requested path is taken. Reservations are kept lower-cased in a set, and
 * all checking and adding happens under one lock, so two callers of the same instance never get
 * the same unreleased path. ReleaseFileName drops a reservation and returns whether one was held.
 */
using System.Collections.Generic;
using System.IO;

internal sealed class FileNameAllocator : IFileCleaner
{
    private readonly object syncRoot = new object();
    private readonly HashSet<string> reservedNames = new HashSet<string>();

    string IFileCleaner.AllocateFileName(string path)
    {
        // With invariant lower-casing, paths that differ only in letter case count as the same
        // reservation.
        string key = path.ToLowerInvariant();
        lock (syncRoot)
        {
            string[] extensions = ProductSettings.KnownSuffixes;
            string result = path;
            if (File.Exists(path) || reservedNames.Contains(key))
            {
                bool found = false;
                int counter = 1;
                string directory = Path.GetDirectoryName(path);
                string baseName = FileUtilities.GetBaseFileName(path, extensions);
                string extension = FileUtilities.GetMatchingExtension(path, extensions);
                while (!found)
                {
                    string fileName = baseName + StringResolver.ResolveString(-1973322075) + counter.ToString() + StringResolver.ResolveString(-1973322067) + extension;
                    result = Path.Combine(directory, fileName);
                    string candidateKey = result.ToLowerInvariant();
                    found = !File.Exists(result) && !reservedNames.Contains(candidateKey);
                    // Counters are tried from 1 upward, and the first free candidate becomes the
                    // result.
                    counter++;
                }
            }

            reservedNames.Add(result.ToLowerInvariant());
            return result;
        }
    }

    bool IFileCleaner.ReleaseFileName(string path)
    {
        lock (syncRoot)
        {
            return reservedNames.Remove(path.ToLowerInvariant());
        }
    }
}

using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Reads a file's index (its identity on its volume) from the file system.
/// </summary>
internal static class NativeFileInfo2
{
    [StructLayout(LayoutKind.Sequential)]
    private struct ByHandleFileInformation
    {
        public uint FileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
        public uint VolumeSerialNumber;
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint NumberOfLinks;
        public uint FileIndexHigh;
        public uint FileIndexLow;
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GetFileInformationByHandle(SafeFileHandle file, out ByHandleFileInformation information);

    /// <summary>
    /// The low half of the index, the high half in <paramref name="high"/>; uint.MaxValue when the
    /// file cannot be opened or read.
    /// </summary>
    public static uint GetFileIndex(string path, out uint high)
    {
        high = 0;
        try
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                if (!GetFileInformationByHandle(stream.SafeFileHandle, out ByHandleFileInformation information))
                {
                    return uint.MaxValue;
                }

                high = information.FileIndexHigh;
                return information.FileIndexLow;
            }
        }
        catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is DllNotFoundException || exception is EntryPointNotFoundException)
        {
            return uint.MaxValue;
        }
    }
}

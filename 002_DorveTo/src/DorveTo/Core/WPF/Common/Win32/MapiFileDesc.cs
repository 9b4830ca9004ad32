using System;
using System.Runtime.InteropServices;

namespace DorveTo.Core.WPF.Common.Win32
{
    /// <summary>
    /// An attachment of a simple MAPI message, in the layout that MAPISendMail reads; position -1
    /// leaves the attachment out of the body text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class MapiFileDesc
    {
        public int reserved;
        public int flags;
        public int position;
        public string path;
        public string name;
        public IntPtr type;
    }
}

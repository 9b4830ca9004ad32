using System;
using System.Runtime.InteropServices;

namespace DorveTo.Core.WPF.Common.Win32
{
    /// <summary>
    /// A recipient of a simple MAPI message, in the layout that MAPISendMail reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class MapiRecipDesc
    {
        public int reserved;
        public int recipClass;
        public string name;
        public string address;
        public int eIDSize;
        public IntPtr entryID;
    }
}

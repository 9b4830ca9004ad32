namespace DorveTo.Core.Common.Language
{
    /// <summary>
    /// The pieces of ObjFileLoader's error messages, which it joins around the file path and the
    /// material name.
    /// </summary>
    internal static class Language
    {
        public const string ERR_FILE_NOT_FOUND = "File not found (";
        public const string ERR_BRACE = ")";
        public const string MSG_MULTIPLE_DEFINITIONS = "Multiple definitions in ";
        public const string MSG_SAME_MATERIAL = " of the same material ";
        public const string MSG_IGNORED = " ignored.";
    }
}

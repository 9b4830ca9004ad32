/*
 * Locates a language override text file under the tertiary application path and reads its trimmed
 * content, returning an empty string when the file is absent or reading fails.
 */
using System;
using System.IO;

namespace DorveTo.Core.Common.Facade
{
    internal static class LanguageOverrideHelper
    {
        public static string GetLanguageOverrideFileFullName()
        {
            var languageOverrideFileFullName = Path.Combine(
                AppPaths.GetTertiaryPath(),
                "LanguageOverride.txt");
            return languageOverrideFileFullName;
        }

        public static string GetLanguageOverrideFileContent()
        {
            try
            {
                var result = string.Empty;
                var languageOverrideFileFullName = GetLanguageOverrideFileFullName();
                if (File.Exists(languageOverrideFileFullName))
                {
                    result = File.ReadAllText(languageOverrideFileFullName).Trim();
                }

                return result;
            }
            catch (Exception)
            {
                // Any failure, such as denied access or a bad path, looks the same as a missing
                // file, so callers cannot tell the two apart.
                return string.Empty;
            }
        }
    }
}

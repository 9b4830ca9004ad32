    internal static class CodeValidator
    {
        /// <summary>
        /// An empty or non-alphanumeric first character counts as valid; otherwise only values
        /// below 4, i.e. '0' to '3'.
        /// </summary>
        public static bool IsValidCode(string value)
        {
            if (TryParseCode(
                    value,
                    out var result))
            {
                return result < 4;
            }

            return true;
        }

        private static bool TryParseCode(string value, out short result)
        {
            result = 0;

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            var c = value[0];
            // Only the first character is read.
            if (char.IsLetterOrDigit(c))
            {
                result = System.Convert.ToInt16(
                    char.IsDigit(c)
                        ? c - '0'
                        : 10 + (c - 'a'));

                return true;
            }

            return false;
        }
    }

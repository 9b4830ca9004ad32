/*
 * Immutable serializable header and value pair with a dirty flag, all set once through the
 * constructor.
 */
using System;

namespace DorveTo.Core.Common.Domain.SelectionInfo
{
    [Serializable]
    internal class ItemInfoRecord
    {
        private readonly string header;

        private readonly string value;

        private readonly bool isDirty;

        public ItemInfoRecord(string header, string value, bool isDirty)
        {
            this.header = header;
            this.value = value;
            this.isDirty = isDirty;
        }

        public string Header => header;

        public string Value => value;

        public bool IsDirty => isDirty;

        /// <summary>
        /// Joins header and value with a colon and a space, so Area and 12 give Area: 12; a null
        /// part becomes empty text in the concatenation.
        /// </summary>
        public string GetItemInfoInFormattedText()
        {
            return Header + @": " + Value;
        }
    }
}

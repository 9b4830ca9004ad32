/*
 * Builds CSV text in memory line by line and writes it to a file in one go. The header row fixes
 * the column count that every later row must match.
 */
namespace DorveTo.Core.Common.Toolkit.Csv
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Text;

    internal class CsvBuilder
    {
        private readonly string _separator;
        private StringBuilder _content;
        private int _numberOfColumns;

        public CsvBuilder(IReadOnlyList<string> headers, string separator)
        {
            _separator = separator;
            // The header count becomes the fixed width that every later row is checked against.
            _numberOfColumns = headers.Count;
            _content = new StringBuilder();
            // The headers pass through the same check, trivially matching, and become the first
            // line.
            AddCsvLine(headers);
        }

        [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter", Justification = "Some reason...")]
        public void AddCsvLine(IReadOnlyList<string> values)
        {
            // A row with a different number of values throws instead of producing a ragged file.
            if (values.Count != _numberOfColumns)
            {
                throw new InvalidOperationException(
                    $"An amount of supplied values({values.Count}) was different from the one used in constructor({_numberOfColumns}");
            }

            // Values are joined with the separator exactly as given; each line ends with
            // Environment.NewLine.
            var line = string.Join(_separator, values);

            _content.AppendLine(line);
        }

        public void Save(string savePath)
        {
            // Passing false overwrites any existing file instead of appending to it.
            var file = new StreamWriter(savePath, false);

            file.Write(this._content.ToString());
            file.Close();
        }
    }
}

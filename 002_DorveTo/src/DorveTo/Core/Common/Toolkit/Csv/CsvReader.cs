/*
 * Reads a delimited text file one record at a time, looking columns up by caller-chosen ids
 * instead of by index. The constructor reads an optional '#' comment line and the header line,
 * picks the delimiter that splits the header into the most fields, and maps each id to the first
 * column whose header matches one of that id's aliases. Each ReadNextRecord call replaces the
 * current record, and the getters read from it. Records with a different field count from the
 * header become null, so every getter then returns null.
 */
namespace DorveTo.Core.Common.Toolkit.Csv
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    internal class CsvReader : IDisposable
    {
        private readonly char _delimiter;

        /// <summary>
        /// <para>
        /// Key is header id that is lookup inside CSV
        /// </para>
        /// 
        /// Value is the column index
        /// </summary>
        private readonly IReadOnlyDictionary<string, int> _headerColumnIndex;

        /// <summary>
        /// Used to reject records whose field count differs from the header's.
        /// </summary>
        private readonly int _totalNumberOfColumns;

        private readonly StreamReader _fileStream;

        /// <summary>
        /// Null before the first ReadNextRecord and after a record with the wrong field count.
        /// </summary>
        private List<string> _currentLine;

        private readonly string _commentLine;

        [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter", Justification = "Some reason...")]
        public CsvReader(string fileFullName, IReadOnlyDictionary<string, IReadOnlyList<string>> headerOptions)
        {
            var headerIdToColumnHeader = new Dictionary<string, int>();
            _fileStream = File.OpenText(fileFullName);
            string headerLine;
            ReadHeaderInfo(_fileStream, out this._commentLine, out headerLine);
            // The delimiter must be set before ParseHeader, which splits on it.
            this._delimiter = DetectDelimiter(headerLine);
            var headers = ParseHeader(headerLine);
            for (var columnIndex = 0; columnIndex < headers.Count; columnIndex++)
            {
                var header = headers[columnIndex];
                // Ids that already have a column are skipped, so the leftmost matching column
                // wins. The break stops one column from being claimed by two ids. Example: header
                // "Nom_point;X;Y" with number, x and y ids maps them to 0, 1 and 2.
                foreach (var headerIdPair in headerOptions.Where(h => !headerIdToColumnHeader.ContainsKey(h.Key)))
                {
                    if (headerIdPair.Value.Any(h => h.Equals(header, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        headerIdToColumnHeader.Add(headerIdPair.Key, columnIndex);
                        break;
                    }
                }
            }

            _headerColumnIndex = headerIdToColumnHeader;
            _totalNumberOfColumns = headers.Count;
        }

        public bool ReadNextRecord()
        {
            if (_fileStream.EndOfStream)
            {
                return false;
            }

            // A blank line splits into one field, so unless the file has one column it becomes a
            // null record and still returns true.
            var line = _fileStream.ReadLine();
            _currentLine = ParseRecord(line);
            return true;
        }

        public bool HasHeader(string headerId) => this._headerColumnIndex.ContainsKey(headerId);

        public string GetCommentLine() => _commentLine;

        /// <summary>
        /// Example: "# EPSG: 4326" loses its '#', splits on ':' into " EPSG" and " 4326", the key
        /// becomes "epsg", and 4326 is returned. A line with no colon, or more than one, returns
        /// null.
        /// </summary>
        public int? GetEpsgCodeFromCommentLine()
        {
            if (_commentLine != null)
            {
                var split = _commentLine.TrimStart('#').Split(':');
                if (split.Length == 2)
                {
                    var key = split[0].Trim().ToLowerInvariant();
                    if (key == "epsg")
                    {
                        if (int.TryParse(split[1].Trim(), out var epsgCode))
                        {
                            return epsgCode;
                        }
                    }
                }
            }

            return null;
        }

        public double? GetDoubleValueFromRecord(string headerId) => ConvertStringToDouble(GetStringValueFromRecord(headerId));

        public int? GetIntValueFromRecord(string headerId) => ConvertStringToInt(GetStringValueFromRecord(headerId));

        public string GetStringValueFromRecord(string headerId)
        {
            if (_currentLine == null)
            {
                return null;
            }

            if (this._headerColumnIndex.TryGetValue(headerId, out var columnIndex))
            {
                return _currentLine[columnIndex];
            }

            return null;
        }

        /// <summary>
        /// Explicit implementation, so Dispose is reached through IDisposable, for example in a
        /// using statement.
        /// </summary>
        void IDisposable.Dispose()
        {
            _fileStream?.Dispose();
        }

        private List<string> ParseRecord(string record)
        {
            var columns = record.Split(_delimiter);
            return columns.Length != _totalNumberOfColumns ? null : columns.Select(v => v.Trim()).ToList();
        }

        private List<string> ParseHeader(string header)
        {
            var headers = header.Split(_delimiter);
            return headers.Select(v => v.Trim()).ToList();
        }

        private static char DetectDelimiter(string headerLine)
        {
            var separators = new List<char>
            {
                ',',
                ';',
                '\t'
            };

            // Add current regional separator
            try
            {
                // The indexer throws on an empty list separator, and the catch then keeps only the
                // three fixed candidates.
                separators.Add(CultureInfo.CurrentCulture.TextInfo.ListSeparator[0]);
            }
            catch (Exception)
            {
            }

            var maxSeparatorIndex = 0;
            var maxSeparatorScore = 0;
            for (var i = 0; i < separators.Count; ++i)
            {
                var separator = separators[i];
                var split = headerLine.Split(separator);
                var value = split.Length;
                // Strict comparison means an earlier candidate wins a tie. With no candidate
                // present every split gives 1 field, so the first one, comma, wins. Example:
                // "X;Y;Z" scores comma 1, semicolon 3 and tab 1, so semicolon wins.
                if (value > maxSeparatorScore)
                {
                    maxSeparatorIndex = i;
                    maxSeparatorScore = value;
                }
            }

            return separators[maxSeparatorIndex];
        }

        private static void ReadHeaderInfo(StreamReader streamReader, out string commentLine, out string headerLine)
        {
            commentLine = null;
            headerLine = null;
            if (streamReader == null || streamReader.EndOfStream)
            {
                return;
            }

            var line = streamReader.ReadLine()?.Trim();
            if (line == null) return;

            // Only one comment line is recognised; the line after it is taken as the header,
            // untrimmed, although ParseHeader trims each field.
            if (line.Length > 0 && line[0] == '#')
            {
                commentLine = line;
                headerLine = streamReader.ReadLine();
            }
            else
            {
                headerLine = line;
            }
        }

        private static int? ConvertStringToInt(string value)
        {
            if (value == null) return null;

            // The invariant culture with NumberStyles.Any treats ',' as a thousands separator, so
            // "1,234" gives 1234; unparseable text gives null.
            if (int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }

            return null;
        }

        private static double? ConvertStringToDouble(string value)
        {
            if (value == null)
            {
                return null;
            }

            // A value with only commas is read as using a decimal comma: "12,5" becomes "12.5",
            // giving 12.5, and "1,234" likewise becomes 1.234. "1,234.5" is left as it is, and the
            // invariant culture reads it as 1234.5.
            if (value.Contains(',') && !value.Contains('.'))
            {
                value = value.Replace(',', '.');
            }

            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            return null;
        }
    }
}

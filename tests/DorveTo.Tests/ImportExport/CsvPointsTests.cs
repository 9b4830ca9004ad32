using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Toolkit.Csv;
using Xunit;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>CSV points (job 13): the reader that the CSV importer runs, on a file the test writes.</summary>
    public class CsvPointsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-csv-" + Guid.NewGuid().ToString("N"));

        public CsvPointsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Write(string text)
        {
            string path = Path.Combine(folder, "points.csv");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>The importer's header options: each logical column and the labels it accepts.</summary>
        private static Dictionary<string, IReadOnlyList<string>> Headers()
        {
            return new Dictionary<string, IReadOnlyList<string>>
            {
                { "x", CsvConstants.XCoordinateLabels.ToList() },
                { "y", CsvConstants.YCoordinateLabels.ToList() },
                { "z", CsvConstants.ZCoordinateLabels.ToList() },
                { "name", CsvConstants.DescriptorLabels.ToList() },
            };
        }

        [Fact]
        public void ReadsPointsWithTheirCoordinateSystem()
        {
            string path = Write("# EPSG: 32633\nEasting;Northing;Height\n500100,5;4649776,25;12,75\n500200;4649800;13\n");
            using (var reader = new CsvReader(path, Headers()))
            {
                Assert.Equal(32633, reader.GetEpsgCodeFromCommentLine());
                Assert.True(reader.HasHeader("z"));
                var points = new List<(double?, double?, double?)>();
                while (reader.ReadNextRecord())
                {
                    points.Add((reader.GetDoubleValueFromRecord("x"), reader.GetDoubleValueFromRecord("y"), reader.GetDoubleValueFromRecord("z")));
                }

                Assert.Equal(new[] { ((double?)500100.5, (double?)4649776.25, (double?)12.75), (500200, 4649800, 13) }, points);
            }
        }

        [Fact]
        public void MalformedLineGivesNoValues()
        {
            string path = Write("X,Y,Z\n1,2\n3,4,5\n");
            using (var reader = new CsvReader(path, Headers()))
            {
                Assert.True(reader.ReadNextRecord());
                Assert.Null(reader.GetDoubleValueFromRecord("x"));
                Assert.True(reader.ReadNextRecord());
                Assert.Equal(5d, reader.GetDoubleValueFromRecord("z"));
            }
        }

        [Fact]
        public void MissingColumnIsReported()
        {
            string path = Write("X,Elevation,Desc\n1,2,a\n");
            using (var reader = new CsvReader(path, Headers()))
            {
                Assert.False(reader.HasHeader("y"));
                Assert.Null(reader.GetEpsgCodeFromCommentLine());
                Assert.True(reader.ReadNextRecord());
                Assert.Null(reader.GetDoubleValueFromRecord("y"));
                Assert.Equal("a", reader.GetStringValueFromRecord("name"));
            }
        }
    }
}

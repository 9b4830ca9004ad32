using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xunit;

namespace DorveTo.Tests.Cloud
{
    /// <summary>The program's JSON converters read back what they write, and refuse what they can't.</summary>
    public class JsonConverterTests
    {
        private static string Write(ValueSerializer converter, object value)
        {
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text))
            {
                converter.WriteJson(writer, value, JsonSerializer.CreateDefault());
            }
            return text.ToString();
        }

        private static object Read(ValueSerializer converter, string json, Type type)
        {
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                reader.Read();
                return converter.ReadJson(reader, type, null, JsonSerializer.CreateDefault());
            }
        }

        [Fact]
        public void DataSetRoundTrip()
        {
            var set = new DataSet();
            var table = set.Tables.Add("points");
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("height", typeof(double));
            table.Rows.Add("A", 12.5);
            table.Rows.Add("B", DBNull.Value);

            var json = Write(new DataSetConverter(), set);
            var back = (DataSet)Read(new DataSetConverter(), json, typeof(DataSet));

            var points = back.Tables["points"];
            Assert.Equal(2, points.Rows.Count);
            Assert.Equal("A", points.Rows[0]["name"]);
            Assert.Equal(12.5, Convert.ToDouble(points.Rows[0]["height"]));
            Assert.Equal(DBNull.Value, points.Rows[1]["height"]);
        }

        [Fact]
        public void RegexRoundTripKeepsPatternAndOptions()
        {
            var regex = new Regex("^[a-z]+$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            var back = (Regex)Read(new RegexJsonConverter(), Write(new RegexJsonConverter(), regex), typeof(Regex));

            Assert.Equal("^[a-z]+$", back.ToString());
            Assert.Equal(RegexOptions.IgnoreCase | RegexOptions.Multiline, back.Options);
        }

        [Fact]
        public void UnixTimeRoundTripAndItsLimits()
        {
            var converter = new UnixTimeConverter();
            var moment = new DateTime(2024, 3, 1, 10, 30, 15, DateTimeKind.Utc);

            Assert.Equal("1709289015", Write(converter, moment));
            Assert.Equal(moment, Read(converter, "1709289015", typeof(DateTime)));
            Assert.Equal(new DateTimeOffset(moment), Read(converter, "\"1709289015\"", typeof(DateTimeOffset?)));
            Assert.Null(Read(converter, "null", typeof(DateTime?)));

            Assert.Throws<ApiException>(() => Write(converter, new DateTime(1969, 12, 31, 0, 0, 0, DateTimeKind.Utc)));
            Assert.Throws<ApiException>(() => Read(converter, "null", typeof(DateTime)));
            Assert.Throws<ApiException>(() => Read(converter, "-5", typeof(DateTime)));
        }

        [DataContract(Name = "point")]
        private class Named { }

        private sealed class Derived : Named { }

        [Fact]
        public void DataContractIsTakenFromTheNearestTypeThatHasOne()
        {
            Assert.Equal("point", ConverterFactory.GetDataContract(typeof(Derived)).Name);
            Assert.Null(ConverterFactory.GetDataContract(typeof(JsonConverterTests)));
        }
    }
}

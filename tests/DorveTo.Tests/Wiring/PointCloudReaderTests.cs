using System;
using System.IO;
using System.Text;
using Xunit;

namespace DorveTo.Tests.Wiring
{
    /// <summary>
    /// The point-cloud survey map reads its LAS files through the reader that IItemLookup2 opens.
    /// </summary>
    public class PointCloudReaderTests
    {
        [Fact]
        public void ALasFileGivesItsCountSourceAndScaledPointsWithClassAndColour()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, Las(("SurveyScanner", new[] { (1000, 2000, 300, (byte)2, (ushort)0xFF00), (-10, 0, 0, (byte)6, (ushort)0x1200) })));
                IItemLookup2 lookup = new TextValueFactory();
                using (IDataReader reader = lookup.FindByName(path))
                {
                    Assert.Equal(2, reader.GetRecordId());
                    Assert.True(reader.HasZ());
                    Assert.Equal("SurveyScanner", reader.GetRecordSource());

                    CloudPoint first = reader.ReadPoint();
                    Assert.Equal(new Vector32(510d, 1020d, 3d), first.GetPosition());
                    Assert.Equal(2, first.GetClassification());
                    Assert.Equal(0xFF, first.Color.Value.Red);
                    Assert.Equal(6, reader.ReadPoint().GetClassification());
                    Assert.Null(reader.ReadPoint());

                    reader.ResetReader();
                    Assert.Equal(new Vector32(510d, 1020d, 3d), reader.ReadPoint().GetPosition());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>A LAS 1.2 file of point format 2 (with colour): scale 0.5/0.5/0.01, offset 10/20/0.</summary>
        internal static byte[] Las((string software, (int x, int y, int z, byte cls, ushort red)[] points) file)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("LASF"));
            w.Write(new byte[20]);
            w.Write((byte)1);
            w.Write((byte)2);
            w.Write(new byte[32]);
            var software = new byte[32];
            Encoding.ASCII.GetBytes(file.software).CopyTo(software, 0);
            w.Write(software);
            w.Write(new byte[4]);
            w.Write((ushort)227);
            w.Write((uint)227);
            w.Write((uint)0);
            w.Write((byte)2);
            w.Write((ushort)26);
            w.Write((uint)file.points.Length);
            w.Write(new byte[20]);
            foreach (double v in new[] { 0.5, 0.5, 0.01, 10d, 20d, 0d, 510d, 5d, 1020d, 20d, 3d, 0d })
                w.Write(v);
            foreach (var p in file.points)
            {
                w.Write(p.x);
                w.Write(p.y);
                w.Write(p.z);
                w.Write((ushort)0);
                w.Write((byte)0);
                w.Write(p.cls);
                w.Write(new byte[4]);
                w.Write(p.red);
                w.Write((ushort)0);
                w.Write((ushort)0);
            }
            return stream.ToArray();
        }
    }
}

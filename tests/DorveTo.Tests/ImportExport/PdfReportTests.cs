using System;
using System.IO;
using PdfSharpCore.Pdf.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

namespace DorveTo.Tests.ImportExport
{
    /// <summary>The stockpile PDF report (job 43): PdfReportGenerator on MigraDocCore, with the report's images in PNG files.</summary>
    public class PdfReportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorveto-pdf-" + Guid.NewGuid().ToString("N"));

        public PdfReportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Png(string name)
        {
            string path = Path.Combine(folder, name);
            using (var image = new Image<Rgba32>(8, 8, new Rgba32(200, 120, 40)))
            {
                image.SaveAsPng(path);
            }
            return path;
        }

        // ShapeLabel carries a pile as: title, material, density, tonnage, price per ton, value, colour, ...,
        // volume, ..., the pile's image (the image path).
        private ShapeLabel Pile(string title, double volume, double tonnage) =>
            new ShapeLabel(title, "Gravel", 1.8, tonnage, 12.0, tonnage * 12.0, Color.FromRgb(200, 120, 40), 1.0, "Arial", volume, 3.5,
                title, Png(title + ".png"), 0);

        private string Build(bool details)
        {
            string output = Path.Combine(folder, details ? "details.pdf" : "summary.pdf");
            IReportBuilder report = new PdfReportGenerator(new PngLoader());
            string error = report.BuildReport(folder, output, "Surveyor", "surveyor@example.org", "Company", "Stockpiles", null,
                true, details, false, false, Png("overview.png"), 100, null, "EUR",
                new[] { Pile("Pile B", 250.0, 450.0), Pile("Pile A", 1250.5, 2250.9) });
            Assert.Null(error);
            return output;
        }

        /// <summary>The text shown on the pages, from the inflated content streams.</summary>
        private static string Text(string pdf)
        {
            byte[] bytes = File.ReadAllBytes(pdf);
            string raw = System.Text.Encoding.Latin1.GetString(bytes);
            var text = new System.Text.StringBuilder();
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(raw, "stream\r?\n(.*?)\r?\nendstream",
                         System.Text.RegularExpressions.RegexOptions.Singleline))
            {
                try
                {
                    using (var z = new System.IO.Compression.ZLibStream(new MemoryStream(System.Text.Encoding.Latin1.GetBytes(m.Groups[1].Value)),
                               System.IO.Compression.CompressionMode.Decompress))
                    using (var reader = new StreamReader(z, System.Text.Encoding.Latin1))
                    {
                        string content = reader.ReadToEnd();
                        foreach (System.Text.RegularExpressions.Match t in System.Text.RegularExpressions.Regex.Matches(content, "\\((.*?)\\)\\s*Tj"))
                        {
                            text.Append(t.Groups[1].Value).Append(' ');
                        }
                    }
                }
                catch (InvalidDataException)
                {
                    // An image, not a page's content.
                }
            }
            return text.ToString();
        }

        [Fact]
        public void ReportShowsThePilesAndTheirMaterialsSums()
        {
            string text = Text(Build(true));

            // The material table sums the piles of one material: 1250.5 + 250 m3, 2250.9 + 450 t.
            Assert.Contains("Gravel 1500.50", text);
            Assert.Contains("2700.90", text);
            // The pile table lists the piles by title.
            Assert.Matches("Pile A Gravel 1250.50 2250.90 .*Pile B Gravel 250.00 450.00", text);
        }

        [Fact]
        public void ValuesWithoutTonnagesFollowTheVolume()
        {
            // No density or tonnage, but a price per ton and a value: the value columns come right
            // after the volume in both tables.
            string output = Path.Combine(folder, "values.pdf");
            IReportBuilder report = new PdfReportGenerator(new PngLoader());
            string error = report.BuildReport(folder, output, "Surveyor", "surveyor@example.org", "Company", "Stockpiles", null,
                true, true, false, false, Png("overview.png"), 100, null, "EUR",
                new[] { new ShapeLabel("Pile A", "Gravel", null, null, 12.0, 3000.0, Color.FromRgb(200, 120, 40), 1.0, "Arial", 250.0, 3.5,
                    "Pile A", Png("Pile A.png"), 0) });

            Assert.Null(error);
            Assert.Matches("Pile A Gravel 250.00 3000.00", Text(output));
        }

        [Fact]
        public void DetailPagesOnlyWhenAsked()
        {
            using (var summary = PdfReader.Open(Build(false), PdfDocumentOpenMode.Import))
            using (var details = PdfReader.Open(Build(true), PdfDocumentOpenMode.Import))
            {
                Assert.Equal("Stockpiles", summary.Info.Title);
                Assert.True(details.PageCount > summary.PageCount);
            }
        }

        /// <summary>The report's image loader on ImageSharp (the program's own loader needs Windows' GDI+).</summary>
        private sealed class PngLoader : IImageLoader
        {
            public Bitmap2 Load(int width, int height) => new Picture(new Image<Rgba32>(width, height));

            public Bitmap2 Load(Stream stream) => new Picture(Image.Load<Rgba32>(stream));

            public Bitmap2 Load(string path) => new Picture(Image.Load<Rgba32>(path));

            public Bitmap2 Load(Stream stream, int width, int height) => Load(stream);

            public Bitmap2 Load(Color[,] pixels)
            {
                var image = new Image<Rgba32>(pixels.GetLength(1), pixels.GetLength(0));
                for (int row = 0; row < image.Height; row++)
                {
                    for (int column = 0; column < image.Width; column++)
                    {
                        Color c = pixels[row, column];
                        image[column, row] = new Rgba32(c.Red, c.Green, c.Blue, c.Alpha);
                    }
                }
                return new Picture(image);
            }

            public void SaveImage(string sourcePath, string targetPath, int quality) => throw new NotSupportedException();
        }

        private sealed class Picture : Bitmap2
        {
            private readonly Image<Rgba32> image;

            public Picture(Image<Rgba32> image) => this.image = image;

            public int Width => image.Width;

            public int Height => image.Height;

            public Color GetPixel(int x, int y)
            {
                Rgba32 p = image[x, y];
                return Color.FromArgb(p.A, p.R, p.G, p.B);
            }

            public IHandleProvider Lock(bool skipFlip) => throw new NotSupportedException();

            public void Save(string path) => image.SaveAsPng(path);

            public bool Save(string path, Color background, int quality) => throw new NotSupportedException();

            public void Dispose() => image.Dispose();
        }
    }
}

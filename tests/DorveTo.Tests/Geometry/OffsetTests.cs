using System.Linq;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The offset-line job's geometry (OffsetLineMode hands the base line to OffsetGeometry): a line
    /// offset by a distance gives the parallel section that far away, on the right for a positive
    /// distance and on the left for a negative one, with the heights of the nearest vertices.
    /// </summary>
    public class OffsetTests
    {
        private static readonly ItemList Line = new ItemList(new[] { new Vector32(0d, 0d, 5d), new Vector32(10d, 0d, 7d) });

        [Fact]
        public void AnOffsetLineRunsParallelAtTheDistanceWithTheLinesHeights()
        {
            var (contours, sections) = OffsetGeometry.OffsetLineFeatures(Line, 2d, AnalysisProfile.Miter, true);

            Assert.Empty(contours);
            var section = Assert.Single(sections);
            Assert.All(section, p => Assert.Equal(-2d, p.Y, 6));
            Assert.Equal(new[] { 0d, 10d }, section.Select(p => p.X).OrderBy(x => x).Select(x => System.Math.Round(x, 6)));
            Assert.All(section, p => Assert.Equal(p.X < 5d ? 5d : 7d, p.Z, 6));

            var (_, leftSections) = OffsetGeometry.OffsetLineFeatures(Line, -2d, AnalysisProfile.Miter, true);
            Assert.All(Assert.Single(leftSections), p => Assert.Equal(2d, p.Y, 6));
        }

        [Fact]
        public void AZeroDistanceGivesBackTheLine()
        {
            var (contours, sections) = OffsetGeometry.OffsetLineFeatures(Line, 0d, AnalysisProfile.Round, true);

            Assert.Empty(contours);
            Assert.Same(Line, Assert.Single(sections));
        }
    }
}

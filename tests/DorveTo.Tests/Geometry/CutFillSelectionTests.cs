using System.Collections.Generic;
using System.Linq;
using DorveTo.Tests.ImportExport;
using Xunit;

namespace DorveTo.Tests.Geometry
{
    /// <summary>
    /// The selection group that the map's editing modes ask the cut/fill report provider for: the
    /// handles of one project item, grouped under it.
    /// </summary>
    public class CutFillSelectionTests
    {
        [Fact]
        public void HandlesAreGroupedUnderTheirItemAndAnUnchangedGroupIsHandedBackAsItWas()
        {
            IPropertyProvider line = Fake<IPropertyProvider>.Make();
            IFlagProvider2 first = Fake<IFlagProvider2>.Make();
            IFlagProvider2 second = Fake<IFlagProvider2>.Make();
            IFlagProvider2 loose = Fake<IFlagProvider2>.Make();
            var owners = new Dictionary<IFlagProvider2, IPropertyProvider> { [first] = line, [second] = line };
            IItemResolver resolver = Fake<IItemResolver>.Make(("ResolveItem", a => owners.TryGetValue((IFlagProvider2)a[0], out var owner) ? owner : null));
            IMeshBuilder provider = new CutFillReportProvider(null, null, null, null, null, null, null, null, null,
                resolver, null, null, null, null, null, null, null, null);

            ITreeNode group = provider.BuildMesh(new HashSet<IFlagProvider2> { loose, first, second });

            Assert.Same(line, group.SelectedItem);
            Assert.True(group.GetItems().ToHashSet().SetEquals(new[] { first, second }));
            // The same handles again: the caller gets the same group back and leaves the highlight.
            Assert.Same(group, provider.BuildMesh(new HashSet<IFlagProvider2> { second, first }));
            // Nothing that belongs to an item: no group.
            Assert.Null(provider.BuildMesh(new HashSet<IFlagProvider2> { loose }));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.Storage;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Recent projects (job 2): each open puts the project at the top of the product's list, which
    /// is kept as a setting; a project can be dropped from it.
    /// </summary>
    public class RecentProjectsTests
    {
        private static readonly string North = Path.Combine("Sites", "North.dvt");
        private static readonly string South = Path.Combine("Sites", "South.dvt");

        [Fact]
        public void TwoOpensListTheLatestFirst()
        {
            var settings = new SettingsInMemory();
            var recent = Create(settings);
            IReadOnlyList<ProjectInfo> listed = null;
            recent.ObserveProjects2().Subscribe(list => listed = list);

            recent.RegisterProject(North, Product.DorveTo);
            recent.RegisterProject(South, Product.DorveTo);

            Assert.Equal(new[] { South, North }, listed.Select(project => project.LocalFileFullName));
            Assert.Equal("South.dvt", listed[0].FileShortName);
            IReadOnlyList<ProjectInfo> reread = null;
            Create(settings).ObserveProjects2().Subscribe(list => reread = list);
            Assert.Equal(new[] { South, North }, reread.Select(project => project.LocalFileFullName));
        }

        [Fact]
        public void ReopeningMovesTheOneEntryUpAndUnregisteringDropsIt()
        {
            var recent = Create(new SettingsInMemory());
            IReadOnlyList<ProjectInfo> listed = null;
            recent.ObserveProjects2().Subscribe(list => listed = list);
            recent.RegisterProject(North, Product.DorveTo);
            recent.RegisterProject(South, Product.DorveTo);

            recent.RegisterProject(North.ToLowerInvariant(), Product.DorveTo);
            Assert.Equal(new[] { North.ToLowerInvariant(), South }, listed.Select(project => project.LocalFileFullName));

            recent.UnregisterProject(South, Product.DorveTo);
            Assert.Single(listed);
        }

        private static AccountEvents Create(SettingsInMemory settings)
        {
            return new RecentProjectStore(Stub<IProductCatalog>.Create(), Stub<IDropboxService>.Create(), Stub<IDropboxConnectionService>.Create(), settings);
        }
    }
}

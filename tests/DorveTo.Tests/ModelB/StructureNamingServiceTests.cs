using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.NamingInfo;
using DorveTo.Core.Common.Domain.Project;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Structure naming (job 26): NamingSelectionViewModel keeps the naming of the active item kind
    /// in the project's rules (LayerNameRegistry) and shows it; its own changes are not shown back;
    /// applying writes the kind's name and number to every selected item.
    /// </summary>
    public class StructureNamingServiceTests
    {
        [Fact]
        public async Task TheKindsNamingIsKeptShownAndAppliedToTheSelection()
        {
            var registry = new LayerNameRegistry(null, Stub<IFlushable>.Create(), Stub<IUndoManager>.Create(), null, null);
            ((IProjectSettingsSink)registry).SetNamingRules(new Dictionary<ProjectItemType, NamingInfo>
            {
                [ProjectItemType.SurveyPoint] = new NamingInfo { Descriptor = "Point", Number = 1, UseNumber = true },
            });
            var kinds = new Subject<ProjectItemType?>();
            var selected = new[] { Stub<IPropertyProvider>.Create(), Stub<IPropertyProvider>.Create() };
            var written = new List<string>();
            var naming = new NamingSelectionViewModel(registry,
                Stub<IProjectModeProvider>.Create(("ProjectItemTypeChanges", _ => kinds), ("CurrentProjectItemType", _ => (ProjectItemType?)ProjectItemType.SurveyPoint)),
                Stub<IProjectItemNamer>.Create(("GetTypeOrder", _ => (int?)7)), Stub<IObservableList>.Create(),
                Stub<IStyleWriter>.Create(
                    ("SetItemLabel", a => { written.Add(Array.IndexOf(selected, a[0]) + " " + a[1]); return null; }),
                    ("SetItemIndex", a => { written.Add(Array.IndexOf(selected, a[0]) + " #" + a[1]); return null; })),
                Stub<IItemCollection3>.Create(("GetItems", _ => new[] { Node(selected[0]), Node(selected[1]) })));
            var shown = new List<string>();
            naming.NamingInfoChanged.Subscribe(info => shown.Add(info?.Descriptor));

            kinds.OnNext(ProjectItemType.SurveyPoint);
            await naming.Rename("Stake");
            await naming.ApplyDescriptors();
            await naming.ApplyTypes();

            Assert.Equal(new[] { "Point" }, shown);
            Assert.Equal("Stake", ((IProjectNamingSettings)registry).GetNamingInfo(ProjectItemType.SurveyPoint).Descriptor);
            Assert.Equal(new[] { "0 Stake", "1 Stake", "0 #7", "1 #7" }, written);
        }

        private static ITreeNode Node(IPropertyProvider item) => Stub<ITreeNode>.Create(("get_SelectedItem", _ => item));
    }
}

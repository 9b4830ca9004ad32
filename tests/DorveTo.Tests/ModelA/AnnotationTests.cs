using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Engine.Feature.Contract.Feature.Annotation;
using DorveTo.Core.Engine.Logic.Impl.UserSetting;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.ModelA
{
    /// <summary>
    /// Annotations (job 40): AnnotationStyler turns the text of the selected items on or off; an
    /// annotated item takes the default text size and colour where it has none of its own, another
    /// drops its own; a new default size reaches the annotated items and the drawing style.
    /// </summary>
    public class AnnotationTests
    {
        [Fact]
        public async Task SelectedItemsShowTheirTextInTheDefaultStyle()
        {
            var written = new List<string>();
            var writer = Stub<IStyleWriter>.Create(
                ("SetTextVisible", a => { written.Add(Name(a[0]) + " shown " + a[1]); return null; }),
                ("SetTextSize", a => { written.Add(Name(a[0]) + " size " + (a[1]?.ToString() ?? "own")); return null; }),
                ("SetTextColor", a => { written.Add(Name(a[0]) + " colour " + (a[1] == null ? "own" : "default")); return null; }));
            var annotated = Item("A", true, null);
            var plain = Item("B", false, TextSize.Large);
            var items = Stub<IItemCollection3>.Create(("GetItems", _ => new[] { Node(annotated), Node(plain) }));
            DrawingStyle style = new DrawingStylingSettingService(new SettingsInMemory());
            IAnnotationStyler styler = new AnnotationStyler(null, style, null, writer, items, Stub<IObservableList>.Create());

            await styler.ApplySelectedItemStylesAsync(true);
            Assert.Equal(new[] { "A shown True", "A size " + style.TextSize, "A colour default", "B shown True", "B size own", "B colour own" }, written);

            written.Clear();
            await styler.ApplyTextSizeAsync(TextSize.VeryLarge);
            Assert.Equal(new[] { "A size VeryLarge" }, written);
            Assert.Equal(TextSize.VeryLarge, style.TextSize);
        }

        private readonly Dictionary<object, string> _names = new Dictionary<object, string>();

        private IStyleOverride Item(string name, bool annotated, TextSize? size)
        {
            var item = Stub<PointElement>.Create(
                ("IsBold", _ => annotated), ("GetAnnotationSize", _ => size), ("GetFontColor", _ => size.HasValue ? Colors.Red : (Color?)null));
            _names[item] = name;
            return item;
        }

        private static ITreeNode Node(IStyleOverride item) => Stub<ITreeNode>.Create(("get_SelectedItem", _ => (IPropertyProvider)item));

        private string Name(object item) => _names[item];
    }
}

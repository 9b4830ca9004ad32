using System;
using System.Linq;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using Newtonsoft.Json;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Rules that the project jobs rest on: every setting (recent projects, templates, export
    /// formats...) is stored under a label of its own; a project file's colours read back in both
    /// forms; each point grid kind has the description its list shows.
    /// </summary>
    public class SettingsAndReadingTests
    {
        [Fact]
        public void EverySettingKeyHasALabelOfItsOwn()
        {
            var drawingKeys = Enum.GetValues(typeof(DrawingSettingKey)).Cast<DrawingSettingKey>().ToList();
            var secondaryKeys = Enum.GetValues(typeof(SecondarySetting)).Cast<SecondarySetting>().ToList();

            Assert.All(drawingKeys, key => Assert.True(SettingLabels.PrimaryLabels.ContainsKey(key), key.ToString()));
            Assert.All(secondaryKeys, key => Assert.True(SettingLabels.SecondaryLabels.ContainsKey(key), key.ToString()));
            Assert.Equal(drawingKeys.Count, SettingLabels.PrimaryLabels.Values.Distinct().Count());
            Assert.Equal(secondaryKeys.Count, SettingLabels.SecondaryLabels.Values.Distinct().Count());
        }

        [Theory]
        [InlineData("{\"Red\":10,\"Green\":20,\"Blue\":30,\"Alpha\":40,\"GrayScale\":20}", 40)]
        [InlineData("{\"A\":40,\"R\":10,\"G\":20,\"B\":30}", 40)]
        [InlineData("{\"Red\":10,\"Green\":20,\"Blue\":30}", 255)]
        public void ProjectColourReadsInEitherForm(string json, byte alpha)
        {
            var color = JsonConvert.DeserializeObject<Color>(json, new ColorJsonConverter());

            Assert.Equal(Color.FromArgb(alpha, 10, 20, 30), color);
        }

        [Fact]
        public void EveryPointGridKindHasItsDescription()
        {
            var descriptions = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<PointGridKind>().ToList();

            Assert.Equal(Enum.GetValues(typeof(PointGridKind)).Length, descriptions.Count);
            Assert.All(descriptions, description => Assert.False(string.IsNullOrEmpty(description.Description)));
        }
    }
}

using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.Resources.L10N.GUI;
using Xunit;

namespace DorveTo.Tests.Foundation
{
    /// <summary>The designer classes find their .resx under the name they load, and the texts take the callers' arguments.</summary>
    public class ResourceTests
    {
        [Fact]
        public void DesignerClassReturnsItsText()
        {
            Assert.Equal("Activate", RibbonStrings.Activate_BackstageTabHeader);
        }

        [Fact]
        public void FormattedTextTakesItsArgument()
        {
            Assert.Contains("someone@example.com", string.Format(MessageResources.ShareFolder_HasAccessAlready, "someone@example.com"));
        }
    }
}

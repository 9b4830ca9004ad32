using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ApplicationMode;
using Xunit;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// Sign out (job 50): with a project open, ProjectSessionController asks to close it first;
    /// declining, or a project that will not close, keeps the session. Once it closes, the licence
    /// session opens again, the account session is cleared and the stored project id dropped.
    /// </summary>
    public class SignOutTests
    {
        [Theory]
        [InlineData(false, false, new string[0])]
        [InlineData(true, true, new string[0])]
        [InlineData(true, false, new[] { "reopen", "clear", "forget" })]
        public async Task SigningOutClosesTheProjectFirst(bool confirmed, bool closeCancelled, string[] expected)
        {
            var calls = new List<string>();
            IAsyncLifecycle session = new ProjectSessionController(
                Stub<IGuiModeSource>.Create(("GetGuiMode", _ => ApplicationGuiMode.Normal)),
                Stub<ITextStream>.Create(("CloseAsync", _ => { calls.Add("forget"); return Task.CompletedTask; })),
                Stub<ISessionService>.Create(("Clear", _ => { calls.Add("clear"); return null; })),
                Stub<IDocumentSession>.Create(("OpenAsync", _ => { calls.Add("reopen"); return Task.CompletedTask; })),
                Stub<IFileDialogService>.Create(("ExistsAsync", _ => Task.FromResult(confirmed))),
                Stub<Cache2>.Create(("CanCloseAsync", _ => Task.FromResult(closeCancelled))),
                Stub<IStateFlags>.Create(("IsVisible", _ => true)));

            await session.Restart();

            Assert.Equal(expected, calls);
        }
    }
}

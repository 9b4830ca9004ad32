using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace DorveTo.Tests.ModelA
{
    /// <summary>
    /// The undo history under ChangeTracker (job 7): each change hands in its reversal, undo runs it
    /// and keeps the redo it returns.
    /// </summary>
    public class UndoHistoryTests
    {
        /// <summary>A layer list as LayerNameRegistry keeps it: each change returns its own reversal.</summary>
        private sealed class Names
        {
            public readonly List<string> Items = new List<string>();

            public Func<Func<object>> Add(string name)
            {
                Items.Add(name);
                return () => Remove(name);
            }

            public Func<Func<object>> Remove(string name)
            {
                Items.Remove(name);
                return () => Add(name);
            }
        }

        [Fact]
        public void UndoAndRedoAChange()
        {
            var history = new BatchThrottle(30);
            var names = new Names();

            history.Record(names.Add("Layer 1"));
            history.Undo();
            Assert.Empty(names.Items);

            history.Redo();
            Assert.Equal(new[] { "Layer 1" }, names.Items);

            history.Undo();
            Assert.Empty(names.Items);
        }

        [Fact]
        public void ABatchIsUndoneAsOneStepLastChangeFirst()
        {
            var history = new BatchThrottle(0);
            var names = new Names();
            history.Record(names.Add("Kept"));
            Thread.Sleep(20);

            using (history.BeginBatch())
            {
                using (history.BeginBatch())
                {
                    history.Record(names.Add("A"));
                }

                history.Record(names.Add("B"));
            }

            history.Undo();
            Assert.Equal(new[] { "Kept" }, names.Items);

            history.Redo();
            Assert.Equal(new[] { "Kept", "A", "B" }, names.Items);
        }

        [Fact]
        public void ChangesOutsideABatchJoinOnlyWithinTheTimeout()
        {
            var names = new Names();
            var joined = new BatchThrottle(60000);
            joined.Record(names.Add("A"));
            joined.Record(names.Add("B"));
            joined.Undo();
            Assert.Empty(names.Items);

            var separate = new BatchThrottle(0);
            separate.Record(names.Add("C"));
            Thread.Sleep(20);
            separate.Record(names.Add("D"));
            separate.Undo();
            Assert.Equal(new[] { "C" }, names.Items);
        }

        [Fact]
        public void ANewChangeDropsTheRedoAndAnEmptyHistoryDoesNothing()
        {
            var history = new BatchThrottle(0);
            var names = new Names();
            history.Undo();
            history.Redo();

            history.Record(names.Add("A"));
            history.Undo();
            history.Record(names.Add("B"));
            history.Redo();
            Assert.Equal(new[] { "B" }, names.Items);

            history.Clear();
            history.Undo();
            Assert.Equal(new[] { "B" }, names.Items);
        }
    }
}

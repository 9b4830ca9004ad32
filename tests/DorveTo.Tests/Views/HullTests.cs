using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Hull;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Job 25 (hull of all or the selected items): the hull button makes a convex hull, or a concave
    /// one whose concavity threshold (1 to 11) becomes an angle from 130 down to 50 degrees.
    /// </summary>
    public class HullTests
    {
        [Fact]
        public void ConcaveHullsTakeTheThresholdsAngleAndConvexOnesNone()
        {
            var hulls = new Hulls();
            var tab = new BoundaryViewModel(new AppState(), new InputModeKeeper(), hulls);
            Assert.Equal(2, tab.HullCreationMethods.Count());

            foreach (int threshold in new[] { 1, 4, 11 })
            {
                tab.ConcaveThreshold = threshold;
                tab.CreateHullCommand.Execute(null);
            }
            tab.SelectedHullCreationMethod = HullCreationMethod.Convex;
            tab.CreateHullCommand.Execute(null);

            Assert.Equal(new[] { "concave 130", "concave 106", "concave 50", "convex" }, hulls.Sent);
        }

        private sealed class Hulls : ITimedOperation
        {
            public readonly List<string> Sent = new List<string>();

            public Task CreateConvexHull() => Send("convex");
            public Task CreateConcaveHull(double angleInDegrees) => Send("concave " + System.Math.Round(angleInDegrees, 6));

            private Task Send(string text)
            {
                Sent.Add(text);
                return Task.CompletedTask;
            }
        }
    }
}

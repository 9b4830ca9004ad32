using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Toolkit.Observable;
using Xunit;

namespace DorveTo.Tests.ModelA
{
    /// <summary>
    /// The application mode (licence gating): ApplicationModeManager derives it from the licence
    /// session, the project's run and whether the project has a canvas. The licence session is the
    /// program's DocumentSession, which here always refuses.
    /// </summary>
    public class ApplicationModeTests
    {
        private readonly ProjectRun _run = new ProjectRun();
        private readonly Canvas _canvas = new Canvas();

        private IGuiModeSource Manager(IDocumentSession session)
        {
            var manager = new ApplicationModeManager(_run, session, _canvas);
            ((IActionable)manager).Initialize();
            return manager;
        }

        [Fact]
        public void WithoutALicenceAnOpenProjectLeavesTheAppUnlicensed()
        {
            IDocumentSession session = new DocumentSession();
            var modes = Manager(session);
            var seen = new List<ApplicationGuiMode>();
            modes.GuiModeChanges().Subscribe(seen.Add);

            session.Open("licence");
            _run.Live.OnNext(ObservableBoolean.Default);
            _canvas.Extent.OnNext(true);

            Assert.False(session.IsOpen());
            Assert.Equal(ApplicationGuiMode.Unlicensed, modes.GetGuiMode());
            Assert.DoesNotContain(seen, m => m != ApplicationGuiMode.Unlicensed);
            Assert.False(ApplicationModeGuardCondition.MustBeLicensed.Authorizes(modes.GetGuiMode()));
            Assert.False(ApplicationModeGuardCondition.MustBeRunningProject.Authorizes(modes.GetGuiMode()));
        }

        [Fact]
        public void TheLicenceSessionRefusesEveryAttempt()
        {
            IDocumentSession session = new DocumentSession();
            var refusals = new List<ProxySessionState>();
            var openStates = new List<bool>();
            session.ErrorChanges().Subscribe(refusals.Add);
            session.IsOpenChanges().Subscribe(openStates.Add);

            session.Open("licence");
            session.OpenAsync().Wait();

            Assert.Equal(2, refusals.Count);
            Assert.All(refusals, r =>
            {
                Assert.Equal(SubscriptionTier.ServiceNotAccessible, r.GetStatus());
                Assert.False(r.GetIsActive());
            });
            Assert.Equal(new[] { false }, openStates);
            Assert.False(((IExecutionGate)session).IsBusy());
        }

        /// <summary>
        /// With a licensed session (a test double: the program's own never opens), the project's
        /// run and its canvas pick the mode, and the licence still comes first.
        /// </summary>
        [Fact]
        public void ALicensedSessionFollowsTheProjectRunAndItsCanvas()
        {
            var session = new LicensedSession();
            var modes = Manager(session);

            session.Opened.OnNext(true);
            Assert.Equal(ApplicationGuiMode.Idle, modes.GetGuiMode());

            _run.Live.OnNext(ObservableBoolean.Default);
            Assert.Equal(ApplicationGuiMode.NoCanvas, modes.GetGuiMode());

            _canvas.Extent.OnNext(true);
            Assert.Equal(ApplicationGuiMode.Normal, modes.GetGuiMode());
            Assert.True(ApplicationModeGuardCondition.MustBeRunningProject.Authorizes(modes.GetGuiMode()));

            _run.Stopped.OnNext(ObservableBoolean.Default);
            Assert.Equal(ApplicationGuiMode.Idle, modes.GetGuiMode());
            Assert.False(ApplicationModeGuardCondition.MustBeRunningProject.Authorizes(modes.GetGuiMode()));

            _run.Live.OnNext(ObservableBoolean.Default);
            session.Opened.OnNext(false);
            Assert.Equal(ApplicationGuiMode.Unlicensed, modes.GetGuiMode());
        }

        [Fact]
        public void AnUnknownGuardConditionIsRefused()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => ((ApplicationModeGuardCondition)99).Authorizes(ApplicationGuiMode.Normal));
        }

        private sealed class ProjectRun : IUnitObservables
        {
            public readonly Subject<ObservableBoolean> Live = new Subject<ObservableBoolean>();
            public readonly Subject<ObservableBoolean> Stopped = new Subject<ObservableBoolean>();

            public IObservable<ObservableBoolean> FirstUnitStream() => Live;
            public IObservable<ObservableBoolean> SecondUnitStream() => Stopped;
            public IObservable<ObservableBoolean> ThirdUnitStream() => Observable.Never<ObservableBoolean>();
            public IObservable<ObservableBoolean> FourthUnitStream() => Observable.Never<ObservableBoolean>();
        }

        private sealed class LicensedSession : IDocumentSession
        {
            public readonly BehaviorSubject<bool> Opened = new BehaviorSubject<bool>(false);

            public bool IsOpen() => Opened.Value;
            public IObservable<bool> IsOpenChanges() => Opened;
            public IObservable<ProxySessionState> ErrorChanges() => Observable.Never<ProxySessionState>();
            public void Close() => Opened.OnNext(false);
            public void Open(string path) => Opened.OnNext(true);
            public Task OpenAsync() => Task.CompletedTask;
        }

        /// <summary>The document model as the mode reads it: only whether the project has an extent.</summary>
        private sealed class Canvas : IDocumentModel
        {
            public readonly BehaviorSubject<bool> Extent = new BehaviorSubject<bool>(false);

            public IObservable<bool> ForHasExtent() => Extent;
            public IObservable<ObservableBoolean> ForChanged() => throw new NotSupportedException();
            public CompoundCoordinateSystem GetCoordinateSystem() => throw new NotSupportedException();
            public IObservable<CompoundCoordinateSystem> ForCoordinateSystemChanged() => throw new NotSupportedException();
            public CoordinateSystemAxisX GetAxisX() => throw new NotSupportedException();
            public CoordinateSystemAxisY GetAxisY() => throw new NotSupportedException();
            public bool HasExtent() => Extent.Value;
            public double GetMaximumExtent() => throw new NotSupportedException();
            public double GetMinY() => throw new NotSupportedException();
            public double ElevationCeiling() => throw new NotSupportedException();
            public double ElevationFloor() => throw new NotSupportedException();
            public Envelope GetOptions() => throw new NotSupportedException();
            public double ToleranceMeters() => throw new NotSupportedException();
            public bool CanInclude(Point2D[] points) => throw new NotSupportedException();
            public bool CanInclude(Vector32[] points) => throw new NotSupportedException();
            public bool CanIncludeElevation(string name) => throw new NotSupportedException();
            public bool CanIncludeRaster(string path) => throw new NotSupportedException();
        }
    }
}

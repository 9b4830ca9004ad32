using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// The tool permissions the toposurface and transform tabs take: every permission stays silent
    /// except triangulating within a boundary, which a test sets through Within.
    /// </summary>
    internal sealed class ToolPermissions : IToolPermissions
    {
        public readonly Subject<bool> Within = new Subject<bool>();

        public IObservable<bool> AllowsTriangulateWithin => Within;
        public IObservable<bool> ObserveAllowsEdit() => Observable.Never<bool>();
        public IObservable<bool> ObserveAllowsDelete() => Observable.Never<bool>();
        public IObservable<bool> ObserveAllowsMerge() => Observable.Never<bool>();
        public IObservable<bool> AllowsExtractBoundary => Observable.Never<bool>();
        public IObservable<bool> AllowsExtractSurface => Observable.Never<bool>();
        public IObservable<bool> AllowsCreateWater => Observable.Never<bool>();
        public IObservable<bool> AllowsExtractPoints => Observable.Never<bool>();
        public IObservable<bool> AllowsMergePolylines => Observable.Never<bool>();
        public IObservable<bool> AllowsConvertToBoundary => Observable.Never<bool>();
        public IObservable<bool> AllowsCrossSections => Observable.Never<bool>();
        public IObservable<bool> AllowsConvertToProfile => Observable.Never<bool>();
        public IObservable<bool> AllowsParallelLines => Observable.Never<bool>();
        public IObservable<bool> ObserveAllowsSplit() => Observable.Never<bool>();
        public IObservable<bool> ObserveAllowsJoin() => Observable.Never<bool>();
    }
}

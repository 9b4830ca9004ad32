/*
 * Shows the Z level of the current location rounded to a tolerance step, and counts level captures
 * over a session that is reported when the drawing state resets. Location changes from the base
 * class reach OnLocationChanged, which stores the snapped level and pushes its formatted text to
 * the clipboard service. Each value on the converter's stream runs CaptureLevel. It counts a
 * capture only when a selected point and a snapped level both exist and pass the tolerance check.
 * OnListeningStarted starts the session clock and count. ResetDrawingState turns a non-zero count
 * into two metrics, hands them to HostBridge.BeginSession and zeroes the count.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class LevelExtractionTool : SurveyMapViewModelBase
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly ITolerancePolicy _tolerancePolicy;
    private readonly IClipboardService _clipboard;
    private readonly ISelectionState _selectionState;
    private double? _snappedLevel;
    private int _captureCount;
    private DateTime _sessionStart;

    public LevelExtractionTool(IUnitSettings2 unitSettings, ITolerancePolicy tolerancePolicy, IServiceLocator serviceLocator)
        : base(serviceLocator)
    {
        _unitSettings = unitSettings;
        _tolerancePolicy = tolerancePolicy;
        _clipboard = serviceLocator.GetScheduler();
        _selectionState = serviceLocator.GetReader();
        GetItemIdChanges().Subscribe(OnLocationChanged);
        // The emitted value is ignored, so every emission on the converter stream triggers one
        // capture attempt; the subscription is kept in the base class's subscriptions list.
        IObservableSubscription subscription = new ObservableSubscription<ObservableBoolean>(
            serviceLocator.GetConverter().FailedStream(),
            value => CaptureLevel());
        subscriptions.Add(subscription);
    }

    protected override bool IsGroupingEnabled()
    {
        return false;
    }

    protected override bool ShouldClearSelection()
    {
        return false;
    }

    protected override bool CanPublishSelection()
    {
        return false;
    }

    protected override bool GetInitialSelection()
    {
        return false;
    }

    protected override bool CanUpdateSelectionGroup()
    {
        return false;
    }

    protected override bool IsSnappingEnabled()
    {
        return false;
    }

    protected override bool GetDefaultInputState()
    {
        return true;
    }

    protected override bool GetCurrentInputState()
    {
        return false;
    }

    protected override bool CanCopyLabels()
    {
        return false;
    }

    protected override LogCategory2[] CreateStyleEntries()
    {
        return new[] { LogCategory2.Tools, LogCategory2.Level };
    }

    protected override void OnListeningStarted()
    {
        // Each start begins a new session and resets the count to zero.
        _sessionStart = DateTime.UtcNow;
        _captureCount = 0;
    }

    protected override void ResetDrawingState()
    {
        _clipboard.Clear();
        // With no captures this session, a reset only clears the clipboard text and reports
        // nothing.
        if (_captureCount > 0)
        {
            // Elapsed time runs from the last start, e.g. a reset 2.5 s later reports 2500
            // ms.
            double elapsedMilliseconds = (DateTime.UtcNow - _sessionStart).TotalMilliseconds;
            List<IReportEntry> metrics = new List<IReportEntry>();
            MetricEntry<int> countEntry = new MetricEntry<int>();
            countEntry.Name = StringResolver.ResolveString(-1973149908);
            countEntry.SetValue(_captureCount);
            metrics.Add(countEntry);
            MetricEntry<double> durationEntry = new MetricEntry<double>();
            durationEntry.Name = StringResolver.ResolveString(-1973042945);
            durationEntry.SetValue(elapsedMilliseconds);
            metrics.Add(durationEntry);
            // The report carries the session start time and both metrics: the capture count and
            // the elapsed milliseconds.
            HostBridge.BeginSession(StringResolver.ResolveString(-1973153586), string.Empty, ApplicationInfo.Application, _sessionStart, metrics, false);
            // Zeroing here means a second reset without new captures sends no report.
            _captureCount = 0;
        }
    }

    protected override ToolKind GetPageKey()
    {
        return ToolKind.LevelExtraction;
    }

    protected override void OnExitDrawingMode()
    {
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.ExtractLevel;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return null;
    }

    private void OnLocationChanged(Vector32? location)
    {
        if (!location.HasValue)
        {
            // Clearing the snapped level also makes CaptureLevel count nothing until a location
            // arrives again.
            _snappedLevel = null;
            _clipboard.Clear();
            return;
        }
        double level = _unitSettings.LengthToDisplay(location.Value.Z);
        double step = _tolerancePolicy.GetTolerance();
        // Adding half a step before the truncating int cast rounds to the nearest step: level
        // 12.34 with step 0.05 gives (12.365 / 0.05) = 247.3, so 247 steps and a snapped level of
        // 12.35.
        int steps = (int)((level + step * 0.5) / step);
        _snappedLevel = step * steps;
        UnitSet? unitSet = _unitSettings.GetUnitSet();
        // Without a unit set the abbreviation is null, and it falls back to empty so the text ends
        // with the separator alone.
        string unit = unitSet.HasValue ? MeasurementSystemHelper.Abbreviation(unitSet.GetValueOrDefault().LengthUnit) : null;
        if (unit == null)
        {
            unit = string.Empty;
        }
        string text = string.Format(_snappedLevel.Value.ToString(StringResolver.ResolveString(-1973149692)) + StringResolver.ResolveString(-1973307195) + unit, Array.Empty<object>());
        _clipboard.SetText(text, false);
    }

    private void CaptureLevel()
    {
        ResourceLoader.CreateReader().tye(
            ResourceLoader.GetResourceStream(),
            ",9e:Z-RQAN",
            new object[] { LogCategory2.Tools, LogCategory2.Level, StringResolver.ResolveString(-1973153563) });
        Vector32? location = _selectionState.GetSelectedKfl();
        if (location.HasValue && _snappedLevel.HasValue)
        {
            // The snapped level is converted from display units back to core units before it goes
            // to the tolerance check with the point's 2D position.
            double tolerance = _unitSettings.LengthToCore(_snappedLevel.Value);
            if (_tolerancePolicy.IsWithinTolerance(GeometryHelper.ToPoint2D(location.Value), tolerance))
            {
                // The count grows only here and is reset by OnListeningStarted and
                // ResetDrawingState.
                _captureCount++;
            }
        }
    }
}

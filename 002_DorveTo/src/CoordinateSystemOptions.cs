/*
 * Carries a fixed set of coordinate system choices, passed once through the constructor and read
 * back through getters. The getters are named differently from the fields they return:
 * GetIsPreferred returns createSurvey, GetIsLocked returns createSolution, GetIsGeodetic returns
 * cancelled, GetIsAutoDetected returns measurementSystemReadOnly and GetIsImperial returns
 * statusMessageTextChanged. Only two values can change after construction, through their setters.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;

internal sealed class CoordinateSystemOptions
{
    private readonly bool createSurvey;
    private readonly bool createSolution;
    private readonly bool cancelled;
    private bool autoEnableHeights;
    private bool autoSelectHeights;

    private readonly HorizontalCoordinateSystem originalCoordinateSystem;
    private readonly List<HorizontalCoordinateSystem> availableCoordinateSystems;
    private readonly List<PointCloudClass> coordinateSystemsWithChangedMeasurementSystem;
    private readonly bool measurementSystemReadOnly;
    private readonly MeasurementSystem? manuallySelectedMeasurementSystem;
    private readonly bool statusMessageTextChanged;
    private readonly List<int> statusMessageNumbers;

    /// <summary>
    /// The fontsNotFound argument becomes the selection-pending flag and lowResolution becomes the
    /// filter-active flag. The lists are stored by reference, so later changes the caller makes to
    /// them show through this object.
    /// </summary>
    public CoordinateSystemOptions(bool createSurvey, bool createSolution, bool cancelled, bool fontsNotFound, bool lowResolution, HorizontalCoordinateSystem originalCoordinateSystem, List<HorizontalCoordinateSystem> availableCoordinateSystems, List<PointCloudClass> coordinateSystemsWithChangedMeasurementSystem, bool measurementSystemReadOnly, MeasurementSystem? manuallySelectedMeasurementSystem, bool statusMessageTextChanged, List<int> statusMessageNumbers)
    {
        this.createSurvey = createSurvey;
        this.createSolution = createSolution;
        this.cancelled = cancelled;
        // These setters write only their own fields, so calling them before the remaining
        // assignments has no effect on those assignments.
        SetIsSelectionPending(fontsNotFound);
        SetIsFilterActive(lowResolution);

        this.originalCoordinateSystem = originalCoordinateSystem;
        this.availableCoordinateSystems = availableCoordinateSystems;
        this.coordinateSystemsWithChangedMeasurementSystem = coordinateSystemsWithChangedMeasurementSystem;
        this.measurementSystemReadOnly = measurementSystemReadOnly;
        this.manuallySelectedMeasurementSystem = manuallySelectedMeasurementSystem;
        this.statusMessageTextChanged = statusMessageTextChanged;
        this.statusMessageNumbers = statusMessageNumbers;
    }

    public bool GetIsPreferred()
    {
        return createSurvey;
    }

    public bool GetIsLocked()
    {
        return createSolution;
    }

    public bool GetIsGeodetic()
    {
        return cancelled;
    }

    /// <summary>
    /// Reads autoEnableHeights, which is set from fontsNotFound at construction and may be changed
    /// later through SetIsSelectionPending.
    /// </summary>
    public bool GetIsSelectionPending()
    {
        return autoEnableHeights;
    }
    public void SetIsSelectionPending(bool value)
    {
        autoEnableHeights = value;
    }
    /// <summary>
    /// Reads autoSelectHeights, which is set from lowResolution at construction and may be changed
    /// later through SetIsFilterActive.
    /// </summary>
    public bool GetIsFilterActive()
    {
        return autoSelectHeights;
    }
    public void SetIsFilterActive(bool value)
    {
        autoSelectHeights = value;
    }
    public HorizontalCoordinateSystem GetDefaultSystem()
    {
        return originalCoordinateSystem;
    }

    /// <summary>
    /// Returns the list passed to the constructor as it is, with no sorting done here, so any order
    /// comes from the caller.
    /// </summary>
    public List<HorizontalCoordinateSystem> SortedAvailableCoordinateSystems
    {
        get
        {
            return availableCoordinateSystems;
        }
    }

    /// <summary>
    /// Returns the list passed in as coordinateSystemsWithChangedMeasurementSystem. It holds
    /// PointCloudClass items.
    /// </summary>
    public List<PointCloudClass> GetOptions()
    {
        return coordinateSystemsWithChangedMeasurementSystem;
    }

    public bool GetIsAutoDetected()
    {
        return measurementSystemReadOnly;
    }

    public MeasurementSystem? ManuallySelectedMeasurementSystem
    {
        get
        {
            return manuallySelectedMeasurementSystem;
        }
    }
    public bool GetIsImperial()
    {
        return statusMessageTextChanged;
    }

    /// <summary>
    /// Returns the same list instance given as statusMessageNumbers, so edits made through it
    /// change what later callers see.
    /// </summary>
    public List<int> GetEpsgCodes()
    {
        return statusMessageNumbers;
    }
}

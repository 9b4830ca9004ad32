/*
 * Keeps a list of horizontal coordinate systems related to the current one and switches the
 * document to a chosen system by SRID. The constructor's subscriptions drive the shared list:
 * changes to the horizontal system, or the document gaining an extent, rebuild it, and GUI mode
 * updates empty it. SetSystemAsync reprojects only when ReprojectionPossible passes. Otherwise it
 * shows a warning naming the source and target systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class CoordinateSystemSelector : ICoordinateSource
{
    private readonly ICoordinateSystemService coordinateSystemService;
    private readonly IFileDialogService fileDialogService;
    private readonly IReprojectionService reprojectionService;
    private readonly IDocumentModel documentModel;
    private readonly IHorizontalSystemSource horizontalSystemSource;
    private readonly IObservable<CompoundCoordinateSystem> compoundCoordinateSystem;

    private IList<HorizontalCoordinateSystem> coordinateSystems = new List<HorizontalCoordinateSystem>();

    public CoordinateSystemSelector(IGuiModeSource guiModeSource, ICoordinateSystemService coordinateSystemService,
        IFileDialogService fileDialogService, IHorizontalSystemSource horizontalSystemSource,
        IReprojectionService reprojectionService, IDocumentModel documentModel)
    {
        this.coordinateSystemService = coordinateSystemService;
        this.fileDialogService = fileDialogService;
        this.reprojectionService = reprojectionService;
        this.documentModel = documentModel;
        this.horizontalSystemSource = horizontalSystemSource;

        // Both streams are mapped to ObservableBoolean.Default so that they can be merged into one
        // refresh trigger. Extent updates that are false are filtered out and do not refresh.
        horizontalSystemSource.ObserveHorizontalSystem().Select(g => ObservableBoolean.Default)
            .Merge(
                documentModel.ForHasExtent().Where(b => b == true).Select(b => ObservableBoolean.Default))
            .Subscribe(OnHorizontalSystemChanged);

        // Any GUI mode update empties the list until the next horizontal system change or extent
        // update refills it.
        guiModeSource.BooUpdates().Subscribe(OnGuiModeChanged);

        // Each horizontal system emitted is wrapped into a compound system by
        // CoordinateSystemFacade.GetCompound, with null as the second argument.
        compoundCoordinateSystem = horizontalSystemSource.ObserveHorizontalSystem().Select(cs => CoordinateSystemFacade.GetCompound(cs, null));
    }

    IObservable<CompoundCoordinateSystem> ICoordinateSource.ObserveCompound() => compoundCoordinateSystem;

    Task<IReadOnlyCollection<HorizontalCoordinateSystem>> ICoordinateSource.GetHorizontalSystemsAsync()
    {
        // ToList hands callers a copy, so a later Clear or refresh does not change a collection
        // they already hold.
        return Task.FromResult<IReadOnlyCollection<HorizontalCoordinateSystem>>(coordinateSystems.ToList());
    }

    async Task ICoordinateSource.SetSystemAsync(int srid, int? zone)
    {
        var activeCs = documentModel.GetCoordinateSystem();
        // Requesting the SRID already active in the document returns early, with no lookup,
        // reprojection or warning.
        if (activeCs?.HorizontalCs.Epsg == srid)
        {
            return;
        }

        var coordinateSystem = coordinateSystemService.LookupHorizontalSystem(srid);
        // When the check fails, the reprojection is not attempted and only the warning is shown.
        if (ReprojectionPossible(coordinateSystem))
        {
            await reprojectionService.ReprojectAsync(coordinateSystem);
        }
        else
        {
            var sourceName = horizontalSystemSource.GetHorizontalSystem().Description;
            var targetName = coordinateSystem.Description;

            await fileDialogService.RenameAsync(
                string.Format(MessageResources.ReprojectionNotSuccessful_WarningMessage, sourceName, targetName),
                MessageResources.ReprojectionNotSuccessful_WarningCaption);
        }
    }

    /// <summary>
    /// This assigns a new list instead of filling the old one in place.
    /// </summary>
    private void RefreshCoordinateSystems() => coordinateSystems = GetRelatedSystems().ToList();

    private void ClearCoordinateSystems() => coordinateSystems.Clear();

    private IEnumerable<HorizontalCoordinateSystem> GetRelatedSystems()
    {
        var current = horizontalSystemSource.GetHorizontalSystem();
        return coordinateSystemService.GetRelatedSystems(current);
    }

    /// <summary>
    /// The check passes without measuring when either system is missing, either system is Local, or
    /// the document has no options.
    /// </summary>
    private bool ReprojectionPossible(HorizontalCoordinateSystem target)
    {
        var source = horizontalSystemSource.GetHorizontalSystem();

        var options = documentModel.GetOptions();
        if (source == null || target == null ||
            source.Type == HorizontalCoordinateSystemType.Local ||
            target.Type == HorizontalCoordinateSystemType.Local ||
            options == null)
        {
            return true;
        }

        // When the source has a measurement system, the document tolerance is converted by
        // ConvertTo using meters and that system's default length unit. Otherwise the meter value
        // is used unchanged.
        var toleranceValue = source.MeasurementSystem.HasValue
            ? MeasurementSystemHelper.ConvertTo(LengthUnit.Meter,
                MeasurementSystemFacade.DefaultLengthUnit(source.MeasurementSystem.Value), documentModel.ToleranceMeters())
            : documentModel.ToleranceMeters();

        var footprint = GeometryExtensions.Footprint(documentModel.GetOptions());
        // Both systems are compared in their ellipsoidal-height form over the footprint of the
        // document options.
        return coordinateSystemService.IsWithinTolerance(
            source.WithEllipsoidalHeight(), target.WithEllipsoidalHeight(),
            footprint, toleranceValue);
    }

    private void OnHorizontalSystemChanged(ObservableBoolean value) => RefreshCoordinateSystems();

    private void OnGuiModeChanged(ObservableBoolean value) => ClearCoordinateSystems();
}

/*
 * Links two sides of point selection through Rx subjects. Points from IPointSelector callers are
 * converted to core length units and pushed onto the position stream, and clearing emits the
 * default value on the status stream. ISelectionFilterSource callers push points converted to
 * display units onto a selection stream that drops consecutive repeats. The subjects replay
 * nothing, so subscribers see only values emitted after they subscribe.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Observable;

sealed class SurveyPositionService : IPointSelector, ISelectionFilterSource
{
    readonly IUnitSettings2                          unitSettings;
    readonly IObservable< Vector32 >                 positionStream;
    readonly IObservable< ObservableBoolean >        statusStream;
    readonly IObservable< Vector32? >                distinctSelection;
    /// <summary>
    /// Holds the last value passed to SetFilter; it is only stored and read back.
    /// </summary>
    Selection2                                       filter;
    readonly ISubject< Vector32? >                   selectionSubject = new Subject< Vector32? >();
    readonly ISubject< Vector32 >                    positionSubject  = new Subject< Vector32 >();
    readonly ISubject< ObservableBoolean >           statusSubject    = new Subject< ObservableBoolean >();

    public SurveyPositionService( IUnitSettings2 unitSettings )
    {
        this.unitSettings = unitSettings;
        // DistinctUntilChanged keeps separate state for each subscription. Calling SetSelection
        // with the same point twice in a row emits it once, and two nulls in a row also emit once.
        distinctSelection = selectionSubject.DistinctUntilChanged();
        positionStream    = positionSubject;
        statusStream      = statusSubject;
    }

    IObservable< Vector32? > IPointSelector.ObserveSelectedPoint() => 
        this.distinctSelection;

    IObservable< Vector32 > ISelectionFilterSource.SelectionChanges() => 
        this.positionStream;

    IObservable< ObservableBoolean > ISelectionFilterSource.StateChanges() => 
        this.statusStream;

    Task IPointSelector.SelectPointAsync( Vector32 point )
    {
        // Each component is converted separately, so a point (1, 2, 3) becomes the LengthToCore
        // value of 1, of 2 and of 3.
        var x = unitSettings.LengthToCore( point.X );
        var y = unitSettings.LengthToCore( point.Y );
        var z = unitSettings.LengthToCore( point.Z );

        // OnNext calls subscribers inline, so they run before the completed task is returned.
        positionSubject.OnNext( new Vector32( x, y, z ) );

        return Task.CompletedTask;
    }

    Task IPointSelector.ClearSelectionAsync()
    {
        // Clearing reports on the status stream only; nothing is emitted on the position or
        // selection stream.
        statusSubject.OnNext( ObservableBoolean.Default );

        return Task.CompletedTask;
    }

    void ISelectionFilterSource.SetSelection( Vector32? point )
    {
        // Null passes through unconverted, so subscribers receive an explicit cleared selection.
        var converted = point.HasValue
            ? new Vector32( unitSettings.LengthToDisplay( point.Value.X ), 
                            unitSettings.LengthToDisplay( point.Value.Y ), 
                            unitSettings.LengthToDisplay( point.Value.Z ) )
            : ( Vector32? ) null;

        selectionSubject.OnNext( converted );
    }

    void ISelectionFilterSource.SetFilter( Selection2 selection ) => 
        this.filter = selection;

    Selection2 ISelectionFilterSource.GetFilter() => 
        this.filter;
}

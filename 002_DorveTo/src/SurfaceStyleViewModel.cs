/*
 * Keeps palette-related observables in step with the current item selection and writes display
 * settings to the base items of an item collection. The constructor subscribes to item changes and
 * pushes the first selected label source's values into three subjects; the IPaletteObservables
 * members expose de-duplicated views of those subjects. The IDisplaySettingsWriter members each
 * take the base items, filter them by type and send style writes through the style writer inside
 * one DeferChanges scope of the lock-action list. Refresh and Reload set or clear the anchor point
 * of every anchor source that is not a HighlightFeature, and ClearSelection and ApplyDefaults
 * share ApplyMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Resources.L10N.Common;
using static DorveTo.Core.Common.Facade.MeasurementSystemHelper;

#nullable enable

internal sealed class SurfaceStyleViewModel : IDisplaySettingsWriter, IPaletteObservables
{
    /// <summary>
    /// Collaborators are stored as given, with no null checks, and are used by the constructor
    /// subscription and by every writer method.
    /// </summary>
    private readonly IUnitSettings2      _unitSettings;
    private readonly IObservableList     _lockActions;
    private readonly IStyleWriter        _styleWriter;
    private readonly IItemCollection3    _itemCollection;
    private readonly IStatisticsProvider _statisticsProvider;
    private readonly IToastPresenter     _toastPresenter;

    /// <summary>
    /// Fed only by the constructor subscription; the subject has no replay, so a subscriber that
    /// joins late sees nothing until the next item change.
    /// </summary>
    private readonly IObservable<Color?> _noDataColor;

    private readonly ISubject<Color?> _noDataColorSubject = new Subject<Color?>();

    private readonly IObservable<byte?> _noDataAlpha;

    private readonly ISubject<byte?> _noDataAlphaSubject = new Subject<byte?>();

    private readonly IObservable<float?> _valueRatio;

    private readonly ISubject<float?> _valueRatioSubject = new Subject<float?>();

    public SurfaceStyleViewModel(
        IUnitSettings2      unitSettings,
        IObservableList     lockActions,
        IStyleWriter        styleWriter,
        IItemCollection3    itemCollection,
        IStatisticsProvider statisticsProvider,
        IToastPresenter     toastPresenter )
    {
        _unitSettings       = unitSettings;
        _lockActions        = lockActions;
        _styleWriter        = styleWriter;
        _itemCollection     = itemCollection;
        _statisticsProvider = statisticsProvider;
        _toastPresenter     = toastPresenter;

        // DistinctUntilChanged drops a value equal to the one before it, so selecting two layers
        // that share a no-data colour emits that colour once.
        _noDataColor = _noDataColorSubject.DistinctUntilChanged();

        _noDataAlpha = _noDataAlphaSubject.DistinctUntilChanged();

        _valueRatio = _valueRatioSubject.DistinctUntilChanged();

        // The subscription is made after all subjects and their filtered views exist, so a change
        // delivered during Subscribe can already be pushed.
        itemCollection.GetItemChanges()
                      .Subscribe( list =>
                       {
                           // Only selected items that are ILabelSource count; if several are
                           // selected, the following code reads only the first of them.
                           var newValue = list.Where( node => node.SelectedItem is ILabelSource )
                                              .Select( node => (ILabelSource)node.SelectedItem )
                                              .ToList();

                           if( newValue.Count > 0 )
                           {
                               var mode = newValue[0];

                               // An IColorLayer gives its image transparency, otherwise an
                               // ICompositeItem gives its transparency widened to float?, and any
                               // other label source gives null.
                               _valueRatioSubject.OnNext( mode is IColorLayer layer ? layer.GetImageTransparency() : (float?)( mode as ICompositeItem )?.GetTransparency() );

                               // If that item is not an IColorLayer, the no-data colour and tolerance
                               // keep their previous values. Only the value ratio is updated.
                               if( mode is IColorLayer colorLayer )
                               {
                                   _noDataColorSubject.OnNext( colorLayer.NoDataColor );

                                   _noDataAlphaSubject.OnNext( colorLayer.GetNoDataTolerance() );
                               }
                           }
                           else
                           {
                               // With no label source selected, all three streams are reset to
                               // null, so consumers can tell there is nothing to show.
                               _noDataColorSubject.OnNext( null );

                               _noDataAlphaSubject.OnNext( null );

                               _valueRatioSubject.OnNext( null );
                           }
                       } );
    }

    /// <summary>
    /// Interface names do not match the backing streams one to one: colour changes map to the
    /// no-data colour, opacity changes to the value ratio and index changes to the no-data
    /// tolerance.
    /// </summary>
    IObservable<Color?> IPaletteObservables.ColorChanges() => GetNoDataColor();

    IObservable<float?> IPaletteObservables.OpacityChanges() => GetValueRatio();

    IObservable<byte?> IPaletteObservables.IndexChanges() => GetNoDataAlpha();

    private IObservable<Color?> GetNoDataColor() => _noDataColor;

    private IObservable<float?> GetValueRatio() => _valueRatio;

    private IObservable<byte?> GetNoDataAlpha() => _noDataAlpha;

    [AsyncMethodInterceptor( typeof( MiverenAsyncMethodActionInterceptor<IDisplaySettingsWriter> ) )]
    Task IDisplaySettingsWriter.ClearSelection()
    {
        // Both ClearSelection and ApplyDefaults finish synchronously; only the primaryOrder flag
        // passed to ApplyMode differs.
        ApplyMode( primaryOrder: true );

        return Task.CompletedTask;
    }

    [AsyncMethodInterceptor( typeof( MiverenAsyncMethodActionInterceptor<IDisplaySettingsWriter> ) )]
    Task IDisplaySettingsWriter.ApplyDefaults()
    {
        ApplyMode( primaryOrder: false );

        return Task.CompletedTask;
    }

    [AsyncMethodInterceptor( typeof( MiverenAsyncMethodActionInterceptor<IDisplaySettingsWriter> ) )]
    async Task IDisplaySettingsWriter.Refresh()
    {
        IReadOnlyList<IStrokeStyleProvider> boundaries = _itemCollection.GetBaseItems()
                                                                        .OfType<IStrokeStyleProvider>()
                                                                        .ToList();

        // Exactly one stroke style provider must exist among the base items; zero or two or more
        // lead to the failure toast instead of any clipping.
        if( boundaries.Count == 1 )
        {
            var unitSet = _unitSettings.GetUnitSet().Value;

            // The fixed tolerance of 0.001 square metres is converted into the user's area unit,
            // so with square centimetres it becomes 10.
            var tolerance = AreaUnit.SquareMeter.ConvertTo( unitSet.AreaUnit, 0.001 );

            // The clip area is built once from the single boundary's stroke style and then shared
            // by every anchor source below.
            var clipArea = DelayedOperations.RunWithDelay( GeometryExtensions5.ToPolygon( boundaries[0].GetStrokeStyle() ), tolerance, null );

            IReadOnlyList<AnchorSource> anchorSources = _itemCollection.GetBaseItems()
                                                                       .OfType<AnchorSource>()
                                                                       .ToList();

            // Disposing the DeferChanges scope is guaranteed by using, even if one SetAnchorPoint
            // call throws partway through the loop.
            using( _lockActions.DeferChanges() )
            {
                foreach( var anchorSource in anchorSources )
                {
                    if( anchorSource is not HighlightFeature )
                    {
                        _styleWriter.SetAnchorPoint( anchorSource, clipArea );
                    }
                }
            }
        }
        else
        {
            // This is the only awaited step, so Refresh completes asynchronously only on the
            // failure path.
            var message = string.Format( MessageResources.ClipTerrain_FailToast, StringResolver.ResolveString( -1973090293 ) );

            await _toastPresenter.ShowToastAsync( ToastNotificationType.Failure, message );
        }
    }

    [AsyncMethodInterceptor( typeof( MiverenAsyncMethodActionInterceptor<IDisplaySettingsWriter> ) )]
    Task IDisplaySettingsWriter.Reload()
    {
        IReadOnlyList<AnchorSource> anchorSources = _itemCollection.GetBaseItems()
                                                                   .OfType<AnchorSource>()
                                                                   .ToList();

        using( _lockActions.DeferChanges() )
        {
            foreach( var anchorSource in anchorSources )
            {
                if( anchorSource is not HighlightFeature )
                {
                    // Passing null as the clip area is how the anchor point is cleared, mirroring
                    // Refresh for the same set of non-highlight anchor sources.
                    _styleWriter.SetAnchorPoint( anchorSource, null );
                }
            }
        }

        return Task.CompletedTask;
    }

    [AsyncMethodInterceptor( typeof( MiverenAsyncMethodActionInterceptor<IDisplaySettingsWriter> ) )]
    Task IDisplaySettingsWriter.SetBackground( Color color )
    {
        // we need to broadcast this to all layers
        using( _lockActions.DeferChanges() )
        {
            // Despite the member name, the colour is written as the marker colour of each
            // IColorLayer; base items of other types are left untouched.
            foreach( var l in _itemCollection.GetBaseItems().OfType<IColorLayer>() )
            {
                _styleWriter.SetMarkerColor( l, color );
            }
        }

        return Task.CompletedTask;
    }

    [AsyncMethodInterceptor( typeof( MiverenAsyncMethodActionInterceptor<IDisplaySettingsWriter> ) )]
    Task IDisplaySettingsWriter.SetOpacity( byte alpha )
    {
        // we need to broadcast this to all layers
        using( _lockActions.DeferChanges() )
        {
            foreach( var layer in _itemCollection.GetBaseItems().OfType<IColorLayer>() )
            {
                // The alpha byte is passed through unchanged as marker opacity to every
                // IColorLayer.
                _styleWriter.SetMarkerOpacity( layer, alpha );
            }
        }

        return Task.CompletedTask;
    }

    [AsyncMethodInterceptor( typeof( MiverenAsyncMethodActionInterceptor<IDisplaySettingsWriter> ) )]
    Task IDisplaySettingsWriter.SetScale( float valueRatio )
    {
        // we need to broadcast this to all layers
        using( _lockActions.DeferChanges() )
        {
            // The base items are read once so both loops see the same set; an item that is both an
            // IColorLayer and an ICompositeItem receives both a marker size and a stroke width.
            var items = _itemCollection.GetBaseItems();

            foreach( var layer in items.OfType<IColorLayer>() )
            {
                _styleWriter.SetMarkerSize( layer, valueRatio );
            }

            foreach( var composite in items.OfType<ICompositeItem>() )
            {
                _styleWriter.SetStrokeWidth( composite, valueRatio );
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Item groups are materialised before the deferral scope so each statistics call gets a fixed
    /// list; primaryOrder picks the CountBy method, and false picks its Alt variant.
    /// </summary>
    private void ApplyMode( bool primaryOrder )
    {
        var items = _itemCollection.GetBaseItems();

        var attachables    = items.OfType<IAttachable2>().ToList();
        var colorLayers    = items.OfType<IColorLayer>().ToList();
        var compositeItems = items.OfType<ICompositeItem>().ToList();

        using( _lockActions.DeferChanges() )
        {
            // Empty groups are skipped so the statistics provider is never called with an empty
            // list.
            if( attachables.Any() )
            {
                foreach( var pair in primaryOrder ? _statisticsProvider.CountByIvm( attachables ) : _statisticsProvider.CountByIvmAlt( attachables ) )
                {
                    // Keys from the attachable counts are cast to IPropertyProvider, so that
                    // provider method must return keys of that type or the cast throws.
                    _styleWriter.SetItemDepth( (IPropertyProvider)pair.Key, pair.Value );
                }
            }

            if( colorLayers.Any() )
            {
                foreach( var pair in primaryOrder ? _statisticsProvider.CountByGry( colorLayers ) : _statisticsProvider.CountByGryAlt( colorLayers ) )
                {
                    _styleWriter.SetItemDepth( pair.Key, pair.Value );
                }
            }

            if( compositeItems.Any() )
            {
                foreach( var pair in primaryOrder ? _statisticsProvider.CountByEyr( compositeItems ) : _statisticsProvider.CountByEyrAlt( compositeItems ) )
                {
                    _styleWriter.SetItemDepth( pair.Key, pair.Value );
                }
            }
        }
    }
}

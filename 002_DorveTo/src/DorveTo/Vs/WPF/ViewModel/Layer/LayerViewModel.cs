/*
 * Presents a list of layers and tracks which one is active. The list and the active id arrive from
 * the option catalog's change streams, and readiness arrives from the readiness source. User
 * commands call the catalog and then re-select the active layer by id. A user's change of
 * ActiveLayer is passed to the batch service, but changes made while rebuilding from service data
 * are held back by a shared flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.Layer
{
    class LayerViewModel : PureViewModelBase
    {
        private readonly IOptionCatalog _layerFeatureService;
        private readonly IBatchOperations _projectContentFeatureService;
        /// <summary>
        /// Starts open; the refresh methods set ActiveLayer inside CloseScope, and SetActiveLayerId
        /// forwards only when IsOpen() holds, so selections rebuilt from service data are not sent
        /// back.
        /// </summary>
        private readonly CriticalSectionFlag _mustPropagateActiveLayerIdToServiceTrafficLight = new CriticalSectionFlag(true);
        private bool _allowsMoveToLayer;
        /// <summary>
        /// Last id pushed by CountChanges; kept so the selection can be rebuilt whenever Layers is
        /// replaced.
        /// </summary>
        private int _activeLayerId;
        private List<LayerDataModel> _layers;
        private LayerDataModel _activeLayer;

        public LayerViewModel(IReadinessSource structureObservables,
            IOptionCatalog layerFeatureService, IBatchOperations projectContentFeatureService)
        {
            _layerFeatureService = layerFeatureService;
            _projectContentFeatureService = projectContentFeatureService;
            // Layers is set before the subscriptions, so a value delivered right away finds a list
            // rather than null.
            this.Layers = new List<LayerDataModel>();

            layerFeatureService.CountChanges()
                .Subscribe(RefreshActiveLayer);
            layerFeatureService.OptionsChanges()
                .Subscribe(this.RefreshLayerLookup);
            
            structureObservables.IsReadyChanges()
                .Subscribe(this.OnStructureAllowsationChange);

            // Every change of ActiveLayer is routed to SetActiveLayerId.
            PropertyChangeBinder.Listen<LayerViewModel, LayerDataModel>(this, viewModel => this.ActiveLayer, this.SetActiveLayerId, false);
        }

        public List<LayerDataModel> Layers
        {
            get => _layers;
            set
            {
                if (!ReferenceEquals(_layers, value))
                {
                    _layers = value;
                    OnPropertyChanged(nameof(Layers));
                    // Both flags are computed from Layers, so their bindings are refreshed with
                    // it.
                    OnPropertyChanged(nameof(IsLayersEnabled));
                    OnPropertyChanged(nameof(AllowsMoveToLayer));
                }
            }
        }

        

        public LayerDataModel ActiveLayer
        {
            get => _activeLayer;
            set
            {
                if (!ReferenceEquals(_activeLayer, value))
                {
                    _activeLayer = value;
                    OnPropertyChanged(nameof(ActiveLayer));
                }
            }
        }

        /// <summary>
        /// this command will be executed when the "OK" button is clicked
        /// on the dialog that prompts the user for a new layer name
        /// </summary>
        public ICommand LayerAddedCommand => new RelayCommand2<string>(async header => await this.ExecuteAddCommand(header));

        /// <summary>
        /// this command will be executed when the delete button is clicked
        /// </summary>
        public ICommand LayerDeletedCommand => new RelayCommand2<LayerDataModel>(async layerDataModel => await this.ExecuteDeleteCommand(layerDataModel));

        /// <summary>
        /// this command will be executed when the "OK" button is clicked
        /// on the dialog that prompts the user for a new layer name
        /// </summary>
        public ICommand LayerRenameCommand => new RelayCommand2<Tuple<LayerDataModel, string>>(async tuple => await this.ExecuteRenameCommand(tuple.Item1, tuple.Item2));

        /// <summary>
        /// this command will be executed when the MoveToLayerButton is clicked
        /// </summary>
        public ICommand MoveToLayer => new RelayCommand(async () => await this.ExecuteMoveToLayer());

        /// <summary>
        /// determines whether the list of layers can be altered
        /// </summary>
        public bool IsLayersEnabled { get => this.Layers == null ? false : this.Layers.Count > 0; }

        /// <summary>
        /// determines whether the accept button is enabled
        /// </summary>
        public bool AllowsMoveToLayer { get => this.IsLayersEnabled && _allowsMoveToLayer; }

        /// <summary>
        /// Ignores null, which FirstOrDefault yields when no layer has the stored id, and ignores
        /// changes made while the flag is closed.
        /// </summary>
        private async void SetActiveLayerId(LayerDataModel activeLayer)
        {
            if (activeLayer != null && this._mustPropagateActiveLayerIdToServiceTrafficLight.IsOpen())
            {
                await _projectContentFeatureService.RemoveItem(activeLayer.LayerId);
            }
        }

        private async Task ExecuteAddCommand(string header)
        {
            if (await _layerFeatureService.ValidateName(header))
            {
                // Refreshes only when the catalog accepts the name; the list itself is expected to
                // come back through OptionsChanges.
                this.RefreshActiveLayerForGui();
            }
        }

        private async Task ExecuteDeleteCommand(LayerDataModel layer)
        {
            await _layerFeatureService.DeleteItemAsync(layer.LayerId);
            // Runs whether or not the delete changed anything, so the selection is always matched
            // against the current list.
            this.RefreshActiveLayerForGui();
        }

        private async Task ExecuteRenameCommand(LayerDataModel layer, string header)
        {
            if (await _layerFeatureService.TryRenameItem(layer.LayerId, header))
            {
                this.RefreshActiveLayerForGui();
            }
        }

        private async Task ExecuteMoveToLayer()
        {
            await this._layerFeatureService.ResetAsync();
        }

        private void RefreshActiveLayerForGui()
        {
            using (_mustPropagateActiveLayerIdToServiceTrafficLight.CloseScope())
            {
                // Selects by id, not by reference, because RefreshLayerLookup builds new model
                // objects; with id 5 and no layer 5, ActiveLayer becomes null.
                this.ActiveLayer = this.Layers.FirstOrDefault(layer => layer.LayerId == this._activeLayerId);
            }
        }

        private void RefreshActiveLayer(int id)
        {
            using (_mustPropagateActiveLayerIdToServiceTrafficLight.CloseScope())
            {
                this._activeLayerId = id;
                this.RefreshActiveLayerForGui();
            }
        }

        private void RefreshLayerLookup(IReadOnlyList<KeyValuePair<int, string>> lookup)
        {
            using (_mustPropagateActiveLayerIdToServiceTrafficLight.CloseScope())
            {
                // Each pair becomes a fresh model; for [(-1,"A"),(3,"B")] the first is not
                // editable and the second is.
                this.Layers = lookup.Select(pair =>
                        new LayerDataModel()
                        {
                            Header = pair.Value,
                            LayerId = pair.Key,
                            IsEditable = pair.Key != -1
                        })
                        .ToList();

                // The old ActiveLayer belongs to the discarded list, so it is matched again
                // against the new one.
                this.RefreshActiveLayerForGui();
            }
        }

        private void OnStructureAllowsationChange(bool allowed)
        {
            this._allowsMoveToLayer = allowed;
            // AllowsMoveToLayer also needs a non-empty list, so readiness true with no layers
            // still gives false.
            this.OnPropertyChanged(nameof(AllowsMoveToLayer));
        }
    }
}

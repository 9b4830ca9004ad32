/*
 * Mirrors a material palette into bindable properties and a list of MaterialDataModel items, and
 * sends the user's edits to an IMaterialStore. Palette notifications arrive through subscriptions
 * made in the constructor and are applied by the lower-case update methods. The property setters
 * push the same values to the store only while _mustPropagateChangesToService is true. Each item
 * gets callbacks into this class for validation, replacement, deletion and cancelling edits.
 * Density and price labels are rebuilt when the measurement system or the currency symbol changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Reactive.Subjects;
using System.Windows.Input;
using System;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using static System.FormattableString;
using ToolkitColor = DorveTo.Core.Common.Toolkit.Color.Color;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    internal partial class MaterialViewModel : ViewModelBase
    {
        private readonly IMaterialStore _materialFeatureService;

        /// <summary>
        /// Tested by every store-bound setter and handed to
        /// NoPropertyChangedPropagationScope.Activate by the update methods, so both sides share
        /// one instance.
        /// </summary>
        private readonly PropagationFlag _mustPropagateChangesToService = true;

        /// <summary>
        /// Seeds NewMaterialColor each time the add controls open; updateAddNewMaterialColor
        /// converts it from a toolkit colour.
        /// </summary>
        private Color _newMaterialDistinctiveColor;

        public Color[] PresetDrawColors { get; }

        /// <summary>
        /// Follows the material palette: the materials, the currency, the colour of undefined
        /// material and whether the fill shows; the values it reports are not sent back.
        /// </summary>
        public MaterialViewModel(IViewModelObservables viewModelObservables, IMaterialStore materialFeatureService, IMaterialPalette materialPalette)
            : base(viewModelObservables, true)
        {
            _materialFeatureService = materialFeatureService;
            // Converted once; the same array is handed to every MaterialDataModel built in
            // updateMaterials.
            PresetDrawColors = DrawColors.PresetColors.Select(color => color.ToMediaColor()).ToArray();
            // Runs while Materials is still null and CurrencySymbol unset, so the price label has
            // an empty symbol until the palette reports one.
            RefreshNumberFormats();

            // The palette emits (id, material) tuples, turned into key/value pairs for
            // updateMaterials.
            materialPalette.ObserveMaterials2().Subscribe(materials => updateMaterials(materials.Select(m => new KeyValuePair<int, Material>(m.Item1, m.Item2)).ToList()));
            materialPalette.ObserveName().Subscribe(updateCurrencySymbol);
            materialPalette.ObserveColor().Subscribe(updateUndefinedMaterialColor);
            materialPalette.ObserveSelected().Subscribe(updateShowFill);
        }

        private string _currencySymbol;
        private Color _undefinedMaterialColor;
        private bool _showFill;
        private string _newMaterialName;
        private bool _newMaterialEnablesDensity;

        public string CurrencySymbol
        {
            get => _currencySymbol;
            // Stores first, so the label rebuild in SetCurrencySymbol reads the new symbol.
            set { _currencySymbol = value; SetCurrencySymbol(value); }
        }

        public Color UndefinedMaterialColor
        {
            get => _undefinedMaterialColor;
            // The store receives the toolkit colour converted from this media colour.
            set { _undefinedMaterialColor = value; SetUndefinedMaterialColor(value); }
        }

        public bool ShowFill
        {
            get => _showFill;
            set { _showFill = value; SetShowFill(value); }
        }

        public bool ShowAddMaterialControls { get; private set; }

        public List<MaterialDataModel> Materials { get; private set; }

        public string NewMaterialName
        {
            get => _newMaterialName;
            set { _newMaterialName = value; HandleNewMaterialNameChanged(); }
        }

        public Color NewMaterialColor { get; set; }

        public bool NewMaterialEnablesDensity
        {
            get => _newMaterialEnablesDensity;
            set { _newMaterialEnablesDensity = value; OnNewMaterialEnablesDensityChanged(); }
        }

        public bool NewMaterialEnablesPrice { get; set; }

        public double NewMaterialDensity { get; set; }

        public double NewMaterialPrice { get; set; }

        /// <summary>
        /// Opening the add form also closes any item being edited, through CancelAllActiveUpdates.
        /// </summary>
        public ICommand AddMaterialCommand => new RelayCommand(HandleAddMaterialChanged);

        public ICommand CancelAddMaterialCommand => new RelayCommand(HandleCancelAddMaterial);

        public ICommand AcceptAddMaterialCommand => new RelayCommand(HandleAcceptAddMaterial);

        public string NewMaterialValidationMessage { get; set; }

        public string DensityFormat { get; set; }

        public string PriceFormat { get; set; }

        protected override void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem)
        {
            base.OnDisplayMeasurementSystemChanged(oldMeasurementSystem, newMeasurementSystem);
            // The labels are rebuilt after the base handler has run, from
            // DisplayedMeasurementSystem.
            this.RefreshNumberFormats();
        }

        private void RefreshNumberFormats()
        {
            string densityFormat = $"{StringResources.HasOpenninDensity}";
            string priceFormat = $"{StringResources.HasOpenninPrice}";

            // Without a measurement system both labels are the bare resource text. With one, a
            // symbol "€" and mass unit "kg" make the price label end in "/€/kg".
            if (DisplayedMeasurementSystem.HasValue)
            {
                densityFormat += $"/{DisplayedMeasurementSystem.Value.DensityUnit.Abbreviation()}";
                priceFormat += $"/{CurrencySymbol}/{DisplayedMeasurementSystem.Value.MassUnit.Abbreviation()}";
            }

            DensityFormat = densityFormat;
            PriceFormat = priceFormat;

            // Null only before the first palette update; items built later receive the formats
            // through their constructor.
            if (Materials != null)
            {
                foreach (var material in Materials)
                {
                    material.DensityFormat = densityFormat;
                    material.PriceFormat = priceFormat;
                }
            }
        }

        private async void SetCurrencySymbol(string currencySymbol)
        {
            if (_mustPropagateChangesToService)
            {
                await this._materialFeatureService.SetCurrencySymbol(currencySymbol);
            }

            // The labels embed CurrencySymbol, so they are rebuilt for a symbol from the store too;
            // one the user sets is rebuilt only after the store has accepted it.
            RefreshNumberFormats();
        }

        private async void SetUndefinedMaterialColor(Color undefinedMaterialColor)
        {
            if (_mustPropagateChangesToService)
            {
                await this._materialFeatureService.SetMaterialColor(WpfColorFacade.ToColor(undefinedMaterialColor));
            }
        }

        private async void SetShowFill(bool showFill)
        {
            if (_mustPropagateChangesToService)
            {
                await this._materialFeatureService.SetMaterialVisible(showFill);
            }
        }

        /// <summary>
        /// Not gated by the propagation flag; each MaterialDataModel calls it directly when the
        /// user commits an edit.
        /// </summary>
        private async void UpdateMaterial(int materialId, Material material)
        {
            await this._materialFeatureService.ReplaceMaterial(materialId, material);
        }

        private async void DeleteMaterial(int materialId)
        {
            await this._materialFeatureService.RemoveMaterial(materialId);
        }

        /// <summary>
        /// Clears the editing state of every item and hides the add form, so at most one editor is
        /// shown after it runs.
        /// </summary>
        private void CancelAllActiveUpdates()
        {
            if (Materials != null)
            {
                foreach (MaterialDataModel materialViewModel in this.Materials)
                {
                    materialViewModel.IsUpdatingMaterial = false;
                }
            }

            ShowAddMaterialControls = false;
        }

        /// <summary>
        /// Returns null when the name is valid, otherwise a message. Names compare
        /// case-insensitively via ToLower, and the item whose id equals materialId is skipped. So
        /// renaming "Oak" to "oak" passes, while a new material (null id) named "OAK" is rejected.
        /// </summary>
        private string ValidateMaterial(int? materialId, Material newMaterial)
        {
            if (string.IsNullOrEmpty(newMaterial.Name))
            {
                return MessageResources.NameCannotBeEmpty;
            }

            string newMaterialName = newMaterial.Name.ToLower();

            foreach (MaterialDataModel material in this.Materials)
            {
                if (material.MaterialId != materialId && string.Equals(material.AssignedName.ToLower(), newMaterialName))
                {
                    return MessageResources.NameAlreadyExists;
                }
            }

            return null;
        }

        private void updateCurrencySymbol(string newCurrencySymbol)
        {
            // The assignment runs inside the scope so the setter's check of
            // _mustPropagateChangesToService governs whether the store is called.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                CurrencySymbol = newCurrencySymbol;
            }
        }

        private void updateUndefinedMaterialColor(ToolkitColor newUndefinedMaterialColor)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                UndefinedMaterialColor = WpfColorFacade.ToMediaColor(newUndefinedMaterialColor);
            }
        }

        private void updateShowFill(bool newShowFill)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                ShowFill = newShowFill;
            }
        }

        /// <summary>
        /// The whole list is replaced on each notification, discarding any per-item editing state.
        /// Each item captures the current DensityFormat and PriceFormat.
        /// </summary>
        private void updateMaterials(IReadOnlyList<KeyValuePair<int, Material>> materials)
        {
            this.Materials = materials.Select(m => {
                int id = m.Key;
                string name = m.Value.Name;
                Color color = WpfColorFacade.ToMediaColor(m.Value.Color);
                bool enablesDensity = m.Value.EnableDensity;
                bool enablesPrice = m.Value.EnablePrice;
                double density = m.Value.Density;
                double price = m.Value.Price;
                Color[] colors = PresetDrawColors;
                System.Action onEditCanceled = this.CancelAllActiveUpdates;

                // The callbacks let the item validate against its siblings, cancel all edits, and
                // replace or remove itself in the store.
                var model = new MaterialDataModel(id, name, color, enablesDensity, enablesPrice, density, price, colors,
                    onEditCanceled, this.ValidateMaterial, UpdateMaterial, DeleteMaterial, DensityFormat, PriceFormat);

                return model;
            }).ToList();
        }

        private void updateAddNewMaterialColor(ToolkitColor c)
        {
            this._newMaterialDistinctiveColor = WpfColorFacade.ToMediaColor(c);
        }

        /// <summary>
        /// The signal is ignored; any notification closes all editors.
        /// </summary>
        private void HandleAcceptAllUndefinedMaterialColorUpdatedSend(ObservableBoolean signal)
        {
            CancelAllActiveUpdates();
        }

        /// <summary>The material that the add controls describe.</summary>
        private Material GetNewMaterial()
        {
            return new Material(NewMaterialName, NewMaterialEnablesDensity, NewMaterialDensity, NewMaterialEnablesPrice, NewMaterialPrice,
                WpfColorFacade.ToColor(NewMaterialColor));
        }

        private void ValidateNewMaterial()
        {
            // A null id makes the name clash with any existing material of the same name.
            NewMaterialValidationMessage = ValidateMaterial(null, GetNewMaterial());
        }

        /// <summary>The density changes the material being added, so it is validated again.</summary>
        private void HandleNewMaterialEnablesDensityChanged()
        {
            ValidateNewMaterial();
        }

        private void HandleNewMaterialNameChanged()
        {
            ValidateNewMaterial();
        }

        private void OnNewMaterialEnablesDensityChanged()
        {
            HandleNewMaterialEnablesDensityChanged();
        }

        private void HandleAddMaterialChanged()
        {
            CancelAllActiveUpdates();

            // Each assignment goes through the setter and revalidates. The name is first cleared,
            // then set to the default.
            NewMaterialName = string.Empty;
            NewMaterialName = StringResources.NewMaterial;
            NewMaterialColor = this._newMaterialDistinctiveColor;
            // Also triggers validation through OnNewMaterialEnablesDensityChanged.
            NewMaterialEnablesDensity = false;
            NewMaterialEnablesPrice = false;
            NewMaterialDensity = 1.0;
            NewMaterialPrice = 1.0;

            ShowAddMaterialControls = true;
        }

        private void HandleCancelAddMaterial()
        {
            ShowAddMaterialControls = false;
        }

        private async void HandleAcceptAddMaterial()
        {
            Material newMaterial = GetNewMaterial();
            // The form stays open when the store returns false, keeping the user's entries.
            if (await _materialFeatureService.SaveMaterial(newMaterial))
            {
                ShowAddMaterialControls = false;
            }
        }
    }
}

using System;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using Media = System.Windows.Media;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
  /// <summary>
  /// Contains data for a material and properties that are bound to a UI for the ability to
  /// update the material
  /// </summary>
  internal class MaterialDataModel : PureViewModelBase
  {
    private readonly Action _cancelAllActiveUpdatesAction;
    private readonly Func<int?, Material, string> _verifyMaterialFunc;
    private readonly Action<int, Material> _updateMaterialAction;
    private readonly Action<int> _deleteMaterialAction;

    private int _materialId;
    private string _densityFormat;
    private string _priceFormat;

    private string _assignedName;
    private Media.Color _assignedColor;
    private bool _assignedEnablesDensity;
    private double _assignedDensity;
    private bool _assignedEnablesPrice;
    private double _assignedPrice;

    private string _suggestedName;
    private Media.Color _suggestedColor;
    private bool _suggestedEnablesDensity;
    private double _suggestedDensity;
    private bool _suggestedEnablesPrice;
    private double _suggestedPrice;

    private string _validationMessage;

    private bool _isUpdatingMaterial;

    private readonly Media.Color[] _presetDrawColors;

    public MaterialDataModel(
      int materialId,
      string name, Media.Color color, bool enablesDensity, bool enablesPrice,
      double density, double price,
      Media.Color[] presetDrawColors,
      Action cancelAllActiveUpdatesAction,
      Func<int?, Material, string> verifyMaterialFunc,
      Action<int, Material> updateMaterialAction,
      Action<int> deleteMaterialAction,
      string densityFormat, string priceFormat)
    {
      _cancelAllActiveUpdatesAction = cancelAllActiveUpdatesAction;
      _verifyMaterialFunc = verifyMaterialFunc;
      _updateMaterialAction = updateMaterialAction;
      _deleteMaterialAction = deleteMaterialAction;

      this.MaterialId = materialId;

      this.AssignedName = name;
      this.AssignedColor = color;
      this.AssignedEnablesDensity = enablesDensity;
      this.AssignedEnablesPrice = enablesPrice;
      this.AssignedDensity = density;
      this.AssignedPrice = price;

      _presetDrawColors = presetDrawColors;

      this.DensityFormat = densityFormat;
      this.PriceFormat = priceFormat;

      this.IsUpdatingMaterial = false;
    }

    public Media.Color[] PresetDrawColors => _presetDrawColors;

    public string DensityFormat
    {
      get => _densityFormat;
      set
      {
        _densityFormat = value;
        OnPropertyChanged(nameof(DensityFormat));
      }
    }

    public string PriceFormat
    {
      get => _priceFormat;
      set
      {
        _priceFormat = value;
        OnPropertyChanged(nameof(PriceFormat));
      }
    }

    public int MaterialId
    {
      get => _materialId;
      set
      {
        _materialId = value;
        OnPropertyChanged(nameof(MaterialId));
      }
    }

    public string AssignedName
    {
      get => _assignedName;
      set
      {
        _assignedName = value;
        OnPropertyChanged(nameof(AssignedName));
      }
    }

    public Media.Color AssignedColor
    {
      get => _assignedColor;
      set
      {
        _assignedColor = value;
        OnPropertyChanged(nameof(AssignedColor));
      }
    }

    public bool AssignedEnablesDensity
    {
      get => _assignedEnablesDensity;
      set
      {
        _assignedEnablesDensity = value;
        OnPropertyChanged(nameof(AssignedEnablesDensity));
      }
    }

    public double AssignedDensity
    {
      get => _assignedDensity;
      set
      {
        _assignedDensity = value;
        OnPropertyChanged(nameof(AssignedDensity));
        OnPropertyChanged(nameof(AssignedDensityForDisplay));
      }
    }

    /// <summary>
    /// Uses the format current at read time. Changing DensityFormat doesn't raise a change for this
    /// property.
    /// </summary>
    public string AssignedDensityForDisplay => _assignedDensity.ToString(DensityFormat);

    public bool AssignedEnablesPrice
    {
      get => _assignedEnablesPrice;
      set
      {
        _assignedEnablesPrice = value;
        OnPropertyChanged(nameof(AssignedEnablesPrice));
      }
    }

    public double AssignedPrice
    {
      get => _assignedPrice;
      set
      {
        _assignedPrice = value;
        OnPropertyChanged(nameof(AssignedPrice));
        OnPropertyChanged(nameof(AssignedPriceForDisplay));
      }
    }

    /// <summary>
    /// Uses the format current at read time. Changing PriceFormat doesn't raise a change for this
    /// property.
    /// </summary>
    public string AssignedPriceForDisplay => _assignedPrice.ToString(PriceFormat);

    public string SuggestedName
    {
      get => _suggestedName;
      set
      {
        _suggestedName = value;
        OnPropertyChanged(nameof(SuggestedName));
        ValidateSuggestedMaterial();
      }
    }

    public Media.Color SuggestedColor
    {
      get => _suggestedColor;
      set
      {
        _suggestedColor = value;
        OnPropertyChanged(nameof(SuggestedColor));
        ValidateSuggestedMaterial();
      }
    }

    public bool SuggestedEnablesDensity
    {
      get => _suggestedEnablesDensity;
      set
      {
        // Price can't stay enabled once density is off. The cascaded setter runs its own
        // validation while density still reads as enabled, and the validation at the end of this
        // setter then re-checks the final pair.
        if (!value && this.SuggestedEnablesPrice)
          this.SuggestedEnablesPrice = false;

        _suggestedEnablesDensity = value;
        OnPropertyChanged(nameof(SuggestedEnablesDensity));
        ValidateSuggestedMaterial();
      }
    }

    public double SuggestedDensity
    {
      get => _suggestedDensity;
      set
      {
        _suggestedDensity = value;
        OnPropertyChanged(nameof(SuggestedDensity));
        ValidateSuggestedMaterial();
      }
    }

    public bool SuggestedEnablesPrice
    {
      get => _suggestedEnablesPrice;
      set
      {
        _suggestedEnablesPrice = value;
        OnPropertyChanged(nameof(SuggestedEnablesPrice));
        ValidateSuggestedMaterial();
      }
    }

    public double SuggestedPrice
    {
      get => _suggestedPrice;
      set
      {
        _suggestedPrice = value;
        OnPropertyChanged(nameof(SuggestedPrice));
        ValidateSuggestedMaterial();
      }
    }

    public string ValidationMessage
    {
      get => _validationMessage;
      set
      {
        _validationMessage = value;
        OnPropertyChanged(nameof(ValidationMessage));
        OnPropertyChanged(nameof(InputIsInvalid));
      }
    }

    /// <summary>
    /// Derived from the message, so the ValidationMessage setter also raises the change for this
    /// property.
    /// </summary>
    public bool InputIsInvalid => !String.IsNullOrEmpty(_validationMessage);

    public bool IsUpdatingMaterial
    {
      get => _isUpdatingMaterial;
      set
      {
        // Starting an edit first cancels every other active edit, so only one material is edited
        // at a time. The cancel callback runs before this flag is set. If it reaches this instance
        // it will only clear a flag that is about to be overwritten.
        if (value)
          _cancelAllActiveUpdatesAction();

        _isUpdatingMaterial = value;
        OnPropertyChanged(nameof(IsUpdatingMaterial));
        OnPropertyChanged(nameof(IsViewingMaterial));
      }
    }

    /// <summary>
    /// Always the inverse of IsUpdatingMaterial, and raised from its setter.
    /// </summary>
    public bool IsViewingMaterial => !IsUpdatingMaterial;

    /// <summary>
    /// A new command is built on every read. Nothing is cached.
    /// </summary>
    public System.Windows.Input.ICommand StartUpdatingMaterialCommand => new RelayCommand(
      () =>
      {
        // Each assignment below runs validation, so the verify callback fires six times with
        // partly copied state. Only the message from the last call, made with all fields copied,
        // is kept.
        this.SuggestedName = this.AssignedName;
        this.SuggestedColor = this.AssignedColor;
        this.SuggestedEnablesDensity = this.AssignedEnablesDensity;
        // Price is copied before density. When the assigned density is off, the density setter has
        // nothing to clear, and the price setter below still gets the assigned value.
        this.SuggestedEnablesPrice = this.AssignedEnablesPrice;
        this.SuggestedDensity = this.AssignedDensity;
        this.SuggestedPrice = this.AssignedPrice;
        // Set last, after the suggested fields hold the assigned values, so the edit view opens
        // with the current values and a validation message for them.
        this.IsUpdatingMaterial = true;
      }
    );

    public System.Windows.Input.ICommand DeleteMaterialCommand => new RelayCommand(
      () =>
      {
        // Any open edit, including this one, is closed before the delete callback runs.
        _cancelAllActiveUpdatesAction();
        _deleteMaterialAction(this.MaterialId);
      }
    );

    public System.Windows.Input.ICommand CancelUpdatingMaterialCommand => new RelayCommand(
      () =>
      {
        this.IsUpdatingMaterial = false;
      }
    );

    public System.Windows.Input.ICommand ConfirmUpdateMaterialCommand => new RelayCommand(
      () =>
      {
        // Relies on the message left by the last suggested-field change. Nothing is re-verified
        // here, and an invalid edit stays open without being applied.
        if (!this.InputIsInvalid)
        {
          _updateMaterialAction(this.MaterialId, GetSuggestedMaterial());
          // The edit is closed only after the update callback returns. If it throws, the edit view
          // stays open.
          this.IsUpdatingMaterial = false;
        }
      }
    );

    private void ValidateSuggestedMaterial()
    {
      // A null or empty result counts as valid. Any other text is shown as the message and blocks
      // confirmation. The current id is passed with the material, so the verifier can tell this
      // material apart from others.
      this.ValidationMessage = _verifyMaterialFunc(this.MaterialId, GetSuggestedMaterial());
    }

    /// <summary>
    /// Builds a new Material from the suggested values alone. The assigned values are left
    /// unchanged until the update callback applies them.
    /// </summary>
    private Material GetSuggestedMaterial() => new Material(
      this.SuggestedName,
      this.SuggestedEnablesDensity,
      this.SuggestedDensity,
      this.SuggestedEnablesPrice,
      this.SuggestedPrice,
      this.SuggestedColor.ToColor()
    );
  }
}

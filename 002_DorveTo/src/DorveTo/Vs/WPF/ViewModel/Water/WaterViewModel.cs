using PostSharp.Patterns.Model;
using System;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.Water
{
	[NotifyPropertyChanged]
	internal partial class WaterViewModel : ViewModelBase
	{
		private const string DistanceDisplayFormatTemplate = "0.00 {0}";
		private readonly IProgressReporter2 _waterFeatureService;
		private readonly PropagationFlag _mustPropagateInfoToService = true;

		/// <summary>
		/// Follows the water service: the level it reports for the selected water is shown without
		/// being sent back.
		/// </summary>
		public WaterViewModel(IViewModelObservables viewModelObservables, IProgressReporter2 waterFeatureService)
			: base(viewModelObservables, false)
		{
			_waterFeatureService = waterFeatureService;
			waterFeatureService.ObserveProgress().Subscribe(OnSelectedLevelChanged);
			// The first units arrive as the base starts listening, and their handler sends the level
			// to the water service, so the service must be set first.
			InitializeViewModelBase();
		}

		/// <summary>The level of the selected water, in the display unit; a value set here goes to the water.</summary>
		public double SelectedLevel
		{
			get => _selectedLevel;
			set
			{
				_selectedLevel = value;
				SetSelectedLevel(value);
			}
		}

		public bool AllowsClipWater { get; private set; }

		public bool AllowsWaterOperations { get; private set; }

		public ICommand CreateWaterCommand => new RelayCommand(CreateWater);

		public ICommand ClipWaterCommand => new RelayCommand(ClipWater);

		public ICommand OperateOnWaterCommand => new RelayCommand(OperateOnWater);

		private double _selectedLevel;

		[SafeForDependencyAnalysis]
		public bool ShowClipWater => AllowsClipWater || AllowsWaterOperations;

		[SafeForDependencyAnalysis]
		public string DistanceDisplayFormat { get; private set; }

		protected override void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem,
			UnitSet? newMeasurementSystem)
		{
			double selectedLevel;
			// Conversion needs both units; if either side is missing the number is kept unchanged.
			if (oldMeasurementSystem.HasValue && newMeasurementSystem.HasValue)
			{
				selectedLevel = MeasurementSystemHelper.Convert(SelectedLevel, oldMeasurementSystem.Value.LengthUnit,
					newMeasurementSystem.Value.LengthUnit);
			}
			else
			{
				selectedLevel = SelectedLevel;
			}

			// Without a new unit the suffix is empty, giving "0.00 ".
			string distanceAbbreviation = newMeasurementSystem.HasValue
				? MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit)
				: string.Empty;

			// The format is updated before SelectedLevel so the new value is shown with the new
			// unit, e.g. "0.00 m".
			DistanceDisplayFormat = string.Format(DistanceDisplayFormatTemplate, distanceAbbreviation);
			SelectedLevel = selectedLevel;
		}

		private async void SetSelectedLevel(double selectedLevel)
		{
			// Only send the level to the service while this flag allows it; the scope in
			// OnSelectedLevelChanged turns it off so a value that came from the service is not
			// sent back.
			if ((bool)(StructBox<bool>)_mustPropagateInfoToService)
			{
				await _waterFeatureService.SetProgress(selectedLevel);
			}
		}

		private void OnSelectedLevelChanged(double level)
		{
			// The scope wraps the assignment so that setting SelectedLevel here does not trigger
			// propagation to the service, which would echo the level back.
			using (NoPropertyChangedPropagationScope.Activate(_mustPropagateInfoToService, this))
			{
				SelectedLevel = level;
			}
		}

		private void OnAllowsClipWaterChange(bool allows)
		{
			AllowsClipWater = allows;
		}

		private void OnAllowsWaterOperationsChange(bool allows)
		{
			AllowsWaterOperations = allows;
		}

		/// <summary>Creates a water area within each drawn boundary, at the boundary's highest point.</summary>
		private async void CreateWater()
		{
			await _waterFeatureService.Begin();
		}

		private async void ClipWater()
		{
			await _waterFeatureService.Complete();
		}

		private async void OperateOnWater()
		{
			await _waterFeatureService.Cancel();
		}
	}
}

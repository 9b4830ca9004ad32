/*
 * A view model for terrain operations. It holds an offset level in the current display length unit
 * and a format string that shows that level with the unit's abbreviation. It exposes two commands:
 * one starts the asynchronous TIN terrain modification, and the other passes the current level to
 * the offset service. When the display measurement system changes, the level is converted to the
 * new length unit and the format is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using PostSharp.Patterns.Model;

using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.ViewModel.Helper;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// PostSharp's aspect adds change notifications to the property setters, so plain assignments
    /// such as the one in Level's setter still update bindings.
    /// </summary>
    [NotifyPropertyChanged]
    internal class TerrainOperationViewModel : ViewModelBase
    {
        /// <summary>
        /// The two-decimal numeric pattern is followed by a unit slot, so the abbreviation "m"
        /// gives "0.00 m", which formats 1.5 as "1.50 m".
        /// </summary>
        const string            LevelFormatTemplate             = "0.00 {0}";
        readonly IAsyncStarter _tinTerrainModifierService;
        readonly IScaleAnimator _offsetTerrainModifierService;
        
        bool    _allowsBoundaryOperation;
        double  _offsetLevel;
        bool    _allowsTinTerrainModifications;
        string  _levelFormat;

        public TerrainOperationViewModel(IViewModelObservables viewModelObservables, IAsyncStarter tinTerrainModifierService, IScaleAnimator offsetTerrainModifierService)
            : base(viewModelObservables, true)
        {
            _tinTerrainModifierService = tinTerrainModifierService;
            _offsetTerrainModifierService = offsetTerrainModifierService;
        }

        /// <summary>The level by which the terrain is offset, in the display unit.</summary>
        public double Level
        {
            get => _offsetLevel;
            set => _offsetLevel = value;
        }

        public bool AllowsTinTerrainModifications
        {
            get => _allowsTinTerrainModifications;
            private set => _allowsTinTerrainModifications = value;
        }

        /// <summary>
        /// Each read builds a new RelayCommand instance.
        /// </summary>
        public ICommand StartTinTerrainModificationsCommand => new RelayCommand(StartTinTerrainModifications);

        /// <summary>
        /// The getter calls a method, so this attribute tells the aspect not to analyse the
        /// getter's dependencies.
        /// </summary>
        [SafeForDependencyAnalysis]
        public ICommand OffsetTerrain => CreateCommand_OffsetTerrain();

        public string LevelFormat
        {
            get => GetLevelFormat();
            private set => SetLevelFormat(value);
        }

        protected override void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem)
        {
            // The level is read before anything changes, so the conversion starts from the value
            // in the old unit.
            var level = Level;

            // The level is converted only when both systems are known. If either one is null, the
            // number is kept unchanged.
            if (oldMeasurementSystem != null && newMeasurementSystem != null)
                level = MeasurementSystemHelper.Convert(
                    level,
                    oldMeasurementSystem.Value.LengthUnit,
                    newMeasurementSystem.Value.LengthUnit);

            // If the new system is null, the result is "0.00 " with no unit.
            LevelFormat = string.Format(
                LevelFormatTemplate,
                newMeasurementSystem == null
                ? string.Empty
                : MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit));

            // The level is assigned after LevelFormat, so the new format is already set when the
            // converted level is raised.
            Level = level;
        }

        double GetIncrement(double interval)
        {
            var samples = new List<Tuple<double, double>>();
            var level = 1.0;

            // The helper gets an empty sample list and a fixed level of 1.0, so the result depends
            // only on the interval and the helper itself.
            var increment = IncrementHelper.GetIncrement(samples, level, interval, false);
            return increment;
        }

        double GetDecrement(double interval)
        {
            var samples = new List<Tuple<double, double>>();
            var level = 1.0;

            var decrement = IncrementHelper.GetDecrement(samples, level, interval, false);
            return decrement;
        }

        void OnTinTerrainModifiationsChanged(bool allowed) 
            => AllowsTinTerrainModifications = allowed;

        void OnBoundaryResolvedStateChanged(bool allowed) 
            => _allowsBoundaryOperation = allowed;

        /// <summary>
        /// The command waits for StartAsync to finish inside this async void method.
        /// </summary>
        async void StartTinTerrainModifications() 
            => await _tinTerrainModifierService.StartAsync();

        /// <summary>
        /// The level is read when the command runs, so the service gets the value in the current
        /// display unit.
        /// </summary>
        void OffsetTerrainModifiersInvoked() 
            => _offsetTerrainModifierService.OffsetTerrainAsync(Level);

        ICommand CreateCommand_OffsetTerrain() 
            => new RelayCommand(OffsetTerrainModifiersInvoked);
        
        string GetLevelFormat() 
            => _levelFormat;

        void SetLevelFormat(string value) 
            => _levelFormat = value;
    }
}

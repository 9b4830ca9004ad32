/*
 * Holds five preformatted terrain check point statistics as read-only strings for a dialog and
 * records whether the user accepted it. The constructor fills the backing fields once, and the OK
 * and Cancel commands set DialogResult to true or false, which a bound view can observe through
 * the change notification that the PostSharp aspect adds.
 */
#region

using System.Windows.Input;
using PostSharp.Patterns.Model;

#endregion

namespace DorveTo.Core.WPF.ViewModel.TerrainCheckPoints
{
    [NotifyPropertyChanged]
    class TerrainCheckPointsStatisticsViewModel
    {
        private string TerrainCheckPointNumberOfPointsText;
        private string TerrainCheckPointMinErrorText;
        private string TerrainCheckPointMaxErrorText;
        private string TerrainCheckPointAverageErrorText;
        private string TerrainCheckPointRmseText;
        /// <summary>
        /// Stays null until a command runs, and the private setter means only InformAccepted and
        /// InformNotAccepted change it.
        /// </summary>
        public bool? DialogResult { get; private set; }

        public string NumberOfPoints => TerrainCheckPointNumberOfPointsText;
        public string MinError => TerrainCheckPointMinErrorText;
        public string MaxError => TerrainCheckPointMaxErrorText;
        public string AverageError => TerrainCheckPointAverageErrorText;
        public string Rmse => TerrainCheckPointRmseText;

        /// <summary>
        /// Each read builds a new RelayCommand, so automatic change notification is switched off
        /// for both command properties.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand OkCommand => new RelayCommand(InformAccepted);

        [IgnoreAutoChangeNotification]
        public ICommand CancelCommand => new RelayCommand(InformNotAccepted);

        internal TerrainCheckPointsStatisticsViewModel(string numberOfPoints, string minError, string maxError, string average, string rmse)
        
    {
            TerrainCheckPointNumberOfPointsText = numberOfPoints;
            TerrainCheckPointMinErrorText = minError;
            TerrainCheckPointMaxErrorText = maxError;
            TerrainCheckPointAverageErrorText = average;
            TerrainCheckPointRmseText = rmse;
        }

        private void InformAccepted()
        {
            DialogResult = true;
        }

        private void InformNotAccepted()
        {
            DialogResult = false;
        }
    }
}

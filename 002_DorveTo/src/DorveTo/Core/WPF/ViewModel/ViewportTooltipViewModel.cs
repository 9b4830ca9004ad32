using System.ComponentModel;
using PostSharp.Patterns.Model;
using DorveTo.Core.Resources;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// This is where we store the binding for the viewport tooltip
    /// </summary>
    [NotifyPropertyChanged]
    public class ViewportTooltipViewModel  : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The aspect raises a change only when the whole array is replaced; writing single cells
        /// in place leaves the bound grid unrefreshed.
        /// </summary>
        string[,] tooltipTexts;
        bool tooltipEnabled;
        bool tooltipPinned;
        /// <summary>
        /// Texts displayed in a grid
        /// </summary>
        public string[,] TooltipTexts { get => tooltipTexts; set => tooltipTexts = value; }

        public bool IsVisible { get => tooltipEnabled; set => tooltipEnabled = value; }

        /// <summary>
        /// A tooltip that does not close on mouse input stays pinned until it is cleared.
        /// </summary>
        public bool CloseOnMouseInput { get => !tooltipPinned; set => tooltipPinned = !value; }

        /// <summary>
        /// A mouse press or wheel in the viewport hides the tooltip unless it is pinned.
        /// </summary>
        public void HandleMouseInput()
        {
            if (CloseOnMouseInput)
            {
                IsVisible = false;
            }
        }
    }
}

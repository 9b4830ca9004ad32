/*
 * Holds one legend entry's state id and name, whether it may be removed, the command that removes
 * it, a changeable selected color and the preset colors to pick from.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace DorveTo.Core.WPF.ViewModel
{
    public class ProfileLegendEntryDataModel
    {
        private readonly string _stateName;
        private readonly int _stateId;
        private readonly bool _allowRemoveEntry;
        private readonly ICommand _removeEntryCommand;
        /// <summary>
        /// The only field that is not readonly, so the color can change after construction; the
        /// setter raises no change notification.
        /// </summary>
        private Color _selectedColor;
        private readonly Color[] _presetColors;

        public ProfileLegendEntryDataModel(int stateId, string stateName, bool allowRemoveEntry, ICommand removeEntryCommand, Color selectedColor, Color[] presetColors)
        {
            _stateName = stateName;
            _allowRemoveEntry = allowRemoveEntry;
            _removeEntryCommand = removeEntryCommand;
            SelectedColor = selectedColor;
            _presetColors = presetColors;
            _stateId = stateId;
        }

        public string StateName => _stateName;

        public int StateId => _stateId;

        public bool AllowRemoveEntry => _allowRemoveEntry;

        public ICommand RemoveEntryCommand => _removeEntryCommand;

        public Color SelectedColor
        {
            get => _selectedColor;
            set => _selectedColor = value;
        }

        /// <summary>
        /// Returns the array passed to the constructor, not a copy, so edits to its elements reach
        /// every holder.
        /// </summary>
        public Color[] PresetColors => _presetColors;
    }
}

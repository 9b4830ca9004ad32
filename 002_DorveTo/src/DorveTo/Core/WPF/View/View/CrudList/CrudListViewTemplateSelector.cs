/*
 * Holds two data templates, named for drop-down and selected display, that can be assigned as
 * properties in XAML; no selection logic is overridden here.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.CrudList
{
    public class CrudListViewTemplateSelector : DataTemplateSelector
    {
        private DataTemplate _dropDownTemplate;
        /// <summary>
        /// A plain get/set around the backing field, with no change notification, so it is meant to
        /// be set once when the selector is declared.
        /// </summary>
        public DataTemplate DropDownTemplate
        {
            get { return _dropDownTemplate;}
            set { _dropDownTemplate = value; }
        }
        private DataTemplate _selectedTemplate;
        public DataTemplate SelectedTemplate
        {
            get { return _selectedTemplate;}
            set { _selectedTemplate = value; }
        }
    }
}

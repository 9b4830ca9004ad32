/*
 * COM-visible contracts for ribbon controls: drop-downs that expose their popup and open states,
 * key tip handling, creation of quick access items, scaling with a Scaled event, and toggle
 * buttons. IRibbonControl extends IKeyTipedControl, so every ribbon control also carries a KeyTip
 * and both key tip callbacks.
 */
namespace Fluent
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    [ComVisible(true)]
    public interface IDropDownControl
    {
        Popup DropDownPopup { get; }

        bool IsContextMenuOpened { get; set; }

        bool IsDropDownOpen { get; set; }
    }

    [ComVisible(true)]
    public interface IKeyTipedControl
    {
        string KeyTip { get; set; }

        void OnKeyTipPressed();

        void OnKeyTipBack();
    }

    [ComVisible(true)]
    public interface IQuickAccessItemProvider
    {
        FrameworkElement CreateQuickAccessItem();

        bool CanAddToQuickAccessToolBar { get; set; }
    }

    [ComVisible(true)]
    public interface IRibbonControl : IKeyTipedControl
    {
        RibbonControlSize Size { get; set; }

        RibbonControlSizeDefinition SizeDefinition { get; set; }

        object Header { get; set; }

        object Icon { get; set; }
    }

    [ComVisible(true)]
    public interface IScalableRibbonControl
    {
        void Enlarge();

        void Reduce();

        event EventHandler Scaled;
    }

    [ComVisible(true)]
    public interface IToggleButton
    {
        string GroupName { get; set; }

        /// <summary>
        /// The value is nullable, so a toggle can report checked, unchecked or a third, null state.
        /// </summary>
        bool? IsChecked { get; set; }

        bool IsLoaded { get; }
    }
}

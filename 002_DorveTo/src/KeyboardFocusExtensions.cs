using System.Windows;
using System.Windows.Input;

/// <summary>
/// Moves logical and keyboard focus to an element, as the views do when a rename box or a spinner
/// is shown.
/// </summary>
public static class KeyboardFocusExtensions
{
    public static void GiveKeyboardFocus(this UIElement element)
    {
        element.Focus();
        Keyboard.Focus(element);
    }
}

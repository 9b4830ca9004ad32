/*
 * Attached property that, when true on a TextBox, blocks typed characters and pasted text
 * containing any character the platform reports as invalid in a file name; setting it to false
 * removes both handlers.
 */
namespace DorveTo.Core.WPF.Common.Behavior
{
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public static class DisallowSpecialCharactersTextboxBehavior
    {
        public static readonly DependencyProperty DisallowSpecialCharactersProperty =
            DependencyProperty.RegisterAttached(
                "DisallowSpecialCharacters",
                typeof(bool),
                typeof(DisallowSpecialCharactersTextboxBehavior),
                new PropertyMetadata(DisallowSpecialCharactersChanged));


        public static void SetDisallowSpecialCharacters(
            TextBox textBox,
            bool disallow)
        {
            textBox.SetValue( DisallowSpecialCharactersProperty, disallow );
        }

        public static bool GetDisallowSpecialCharacters(TextBox textBox)
        {
            return (bool)textBox.GetValue(DisallowSpecialCharactersProperty);
        }

        private static void DisallowSpecialCharactersChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                if ((bool)e.NewValue)
                {
                    textBox.PreviewTextInput += TextBox_PreviewTextInput;
                    // Pasting is a DataObject attached event, so it is added through AddHandler;
                    // removing it with a new delegate of the same static method works because
                    // delegate equality compares the method and target.
                    textBox.AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(TextBox_Pasting));
                }
                else
                {
                    textBox.PreviewTextInput -= TextBox_PreviewTextInput;
                    textBox.RemoveHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(TextBox_Pasting));
                }
            }
        }

        private static void TextBox_Pasting(
            object sender,
            DataObjectPastingEventArgs e)
        {
            string text = (string)e.DataObject.GetData(typeof(string));
            // Cancels the whole paste if the pasted string contains even one invalid character,
            // rather than stripping that character out.
            Path.GetInvalidFileNameChars().ToList().ForEach(c =>
            {
                if(text.Contains(c))
                {
                    e.CancelCommand();
                }
            });
        }

        private static void TextBox_PreviewTextInput(
            object sender,
            System.Windows.Input.TextCompositionEventArgs e)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars().ToList();
            var strInvalidFileNameChars = invalidFileNameChars.ConvertAll(f => f.ToString());

            // Blocks the input by marking it handled when the typed text equals one of the invalid
            // characters turned into one-character strings.
            if (strInvalidFileNameChars.Contains(e.Text))
            {
                e.Handled = true;
            }
        }
    }
}

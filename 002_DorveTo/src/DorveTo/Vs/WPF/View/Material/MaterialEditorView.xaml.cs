using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorveTo.Vs.WPF.View.Material
{
    /// <summary>
    /// MaterialEditorView.xaml の相互作用ロジック
    /// </summary>
    public partial class MaterialEditorView : UserControl
    {
        public MaterialEditorView()
        {
            InitializeComponent();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // A click on an empty part of the editor moves keyboard focus to the grid and away
            // from any text box.
            MainGrid.Focus();
        }

        private void TextBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as Fluent.TextBox;

            // The first click on an unfocused box only focuses it and is marked handled, so the
            // box does not act on it; later clicks reach the box normally.
            if (textBox != null && !textBox.IsKeyboardFocusWithin)
            {
                textBox.Focus();

                e.Handled = true;
            }
        }

        private void NameTextBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Fluent.TextBox textBox = sender as Fluent.TextBox;

            // This runs only when the box becomes visible; the whole name is selected so that
            // typing replaces it.
            if (textBox != null && (bool)e.NewValue)
            {
                textBox.SelectAll();
                textBox.GiveKeyboardFocus();
            }
        }
    }
}

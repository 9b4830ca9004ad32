/*
 * A modal message dialog that returns which button the user chose. The constructor fills in the
 * message, shows the requested buttons, loads the icon, builds the title and widens the window for
 * long text. Each static Show overload builds an instance, opens it with ShowDialog and then reads
 * the result that a click handler stored. Every click handler sets DialogResult to true, so a
 * close by any other route makes Show return Cancel.
 */
using System;
using DorveTo.Core.Common.Domain.MessageBox;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MessageBoxResult = DorveTo.Core.Common.Domain.MessageBox.MessageBoxResult;

namespace DorveTo.Core.WPF.View.View.Popup
{
    /// <summary>
    /// PopupMessageBox.xaml の相互作用ロジック
    /// </summary>
    public partial class PopupMessageBox
    {
        /// <summary>
        /// The {0} slot takes an image file name, so "Error.png" gives a pack URI to
        /// Images/MessageBox/Error.png inside the DorveTo assembly.
        /// </summary>
        private const string IconSourceUriTemplate = "pack://application:,,,/DorveTo;component/Images/MessageBox/{0}";

        /// <summary>
        /// Holds the button the user clicked; Show reads it only when DialogResult is true.
        /// </summary>
        private MessageBoxResult _popupMessageBoxResult;

        /// <summary>
        /// Protected, so callers open the dialog through the static Show methods. An undefined
        /// button or icon value throws ArgumentOutOfRangeException here, before any window is
        /// shown. messageText must not be null, because its Length is read at the end.
        /// </summary>
        protected PopupMessageBox(string messageText, string caption, PopupMessageBoxButton buttons, PopupMessageBoxImage icon)
        {
            InitializeComponent();

            this.Message.Text = messageText;

            this.SetVisibilityOfButtonsFor(buttons);
            this.SetImageSourceFor(icon);
            // The icon decides the title prefix, which is why the icon is passed as well as the
            // caption.
            this.SetTitleFor(caption, icon);

            this.ResizeWindowForLargeMessage(messageText);
        }

        private MessageBoxResult PopupMessageBoxResult
        {
            get => this._popupMessageBoxResult;
            set => this._popupMessageBoxResult = value;
        }

        /// <summary>
        /// Topmost keeps the dialog above other windows. Only a null owner switches the start
        /// position to the centre of the screen.
        /// </summary>
        public static MessageBoxResult
            Show(Window owner, string messageText, string caption, PopupMessageBoxButton buttons, PopupMessageBoxImage icon)
        {
            var messageBox = new PopupMessageBox(messageText, caption, buttons, icon)
            {
                Owner = owner,
                Topmost = true,
            };
            if (owner == null) {
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            messageBox.ShowDialog();
            // DialogResult is a nullable bool. It is true only after one of the four click
            // handlers runs, so closing from the title bar falls through to Cancel.
            if (messageBox.DialogResult == true)
            {
                return messageBox.PopupMessageBoxResult;
            }

            return MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Same flow as Show, but with no owner and always centred on the screen.
        /// </summary>
        public static MessageBoxResult ShowOrphaned(string messageText, string caption, PopupMessageBoxButton buttons, PopupMessageBoxImage icon) {

            var messageBox = new PopupMessageBox(messageText, caption, buttons, icon) {
                Owner = null,
                Topmost = true,
            };
            messageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            messageBox.ShowDialog();
            if (messageBox.DialogResult == true)
            {
                return messageBox.PopupMessageBoxResult;
            }

            return MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Uses the application's main window as the owner. If MainWindow is null, Show takes the
        /// centred-on-screen path.
        /// </summary>
        public static MessageBoxResult
            Show(string messageText, string caption, PopupMessageBoxButton buttons, PopupMessageBoxImage icon)
        {
            return PopupMessageBox.Show(Application.Current.MainWindow, messageText, caption, buttons, icon);
        }

        public static MessageBoxResult Show(string messageText)
        {
            // An empty caption with no icon gives an empty title, and the dialog shows only an OK
            // button.
            return PopupMessageBox.Show(Application.Current.MainWindow, messageText, string.Empty, PopupMessageBoxButton.Ok, PopupMessageBoxImage.None);
        }

        /// <summary>
        /// This method only makes buttons visible and never hides one. A button outside the chosen
        /// set keeps the visibility it already has from the markup.
        /// </summary>
        private void SetVisibilityOfButtonsFor(PopupMessageBoxButton buttons)
        {
            switch (buttons)
            {
                case PopupMessageBoxButton.Ok:
                    this.OkButton.Visibility = Visibility.Visible;
                    break;
                case PopupMessageBoxButton.OkCancel:
                    this.OkButton.Visibility = Visibility.Visible;
                    this.CancelButton.Visibility = Visibility.Visible;
                    break;
                case PopupMessageBoxButton.YesNoCancel:
                    this.YesButton.Visibility = Visibility.Visible;
                    this.NoButton.Visibility = Visibility.Visible;
                    this.CancelButton.Visibility = Visibility.Visible;
                    break;
                case PopupMessageBoxButton.YesNo:
                    this.YesButton.Visibility = Visibility.Visible;
                    this.NoButton.Visibility = Visibility.Visible;
                    break;

                default:
                    var message = $"無効なポップアップメッセージボックスボタンの種類が指定されています。 button={buttons}";
                    throw new ArgumentOutOfRangeException("button", message);
            }
        }

        private void SetImageSourceFor(PopupMessageBoxImage icon)
        {
            // ImageSourceConverter turns the pack URI string into an ImageSource. For example,
            // Warning loads ".../Images/MessageBox/Warning.png".
            var converter = new ImageSourceConverter();

            switch (icon)
            {
                case PopupMessageBoxImage.Error:
                    var uri = string.Format(IconSourceUriTemplate, "Error.png");
                    this.Icon.Source = (ImageSource)converter.ConvertFrom(null, System.Globalization.CultureInfo.CurrentUICulture, uri);
                    break;

                case PopupMessageBoxImage.Question:
                    uri = string.Format(IconSourceUriTemplate, "Question.png");
                    this.Icon.Source = (ImageSource)converter.ConvertFrom(null, System.Globalization.CultureInfo.CurrentUICulture, uri);
                    break;

                case PopupMessageBoxImage.Warning:
                    uri = string.Format(IconSourceUriTemplate, "Warning.png");
                    this.Icon.Source = (ImageSource)converter.ConvertFrom(null, System.Globalization.CultureInfo.CurrentUICulture, uri);
                    break;

                case PopupMessageBoxImage.Information:
                    uri = string.Format(IconSourceUriTemplate, "Information.png");
                    this.Icon.Source = (ImageSource)converter.ConvertFrom(null, System.Globalization.CultureInfo.CurrentUICulture, uri);
                    break;

                // No image is loaded, so Icon.Source stays as it was.
                case PopupMessageBoxImage.None:
                    break;

                default:
                    var message = $"無効なポップアップメッセージボックスアイコンの種類が指定されています。 tabType={icon}";
                    throw new ArgumentOutOfRangeException("icon", message);
            }
        }

        /// <summary>
        /// Only Error and Warning add a localized prefix. For example, Warning with caption "Save"
        /// gives "&lt;Warning text&gt; : Save". None, Question and Information use the caption
        /// unchanged.
        /// </summary>
        private void SetTitleFor(string caption, PopupMessageBoxImage icon)
        {
            switch (icon)
            {
                case PopupMessageBoxImage.None:
                    this.Title = caption;
                    break;

                case PopupMessageBoxImage.Error:
                    this.Title = $"{DorveTo.Core.Resources.L10N.Common.StringResources.Error} : {caption}";
                    break;

                case PopupMessageBoxImage.Question:
                    this.Title = caption;
                    break;

                case PopupMessageBoxImage.Warning:
                    this.Title = $"{DorveTo.Core.Resources.L10N.Common.StringResources.Warning} : {caption}";
                    break;

                case PopupMessageBoxImage.Information:
                    this.Title = caption;
                    break;

                default:
                    var message = $"無効なポップアップメッセージボックスアイコンの種類が指定されています。 tabType={icon}";
                    throw new ArgumentOutOfRangeException("icon", message);
            }
        }

        /// <summary>
        /// メッセージが長い場合は自動的にサイズを大きくする
        /// </summary>
        private void ResizeWindowForLargeMessage(string messageText)
        {
            // The check is strict, so a 500-character message keeps the default size and a
            // 501-character one gets width 750 and a font two units smaller.
            if (messageText.Length > 500)
            {
                this.Width = 750;
                this.Message.FontSize -= 2;
            }
        }

        #region PopupMessageBoxのボタンイベント

        private void YesButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The result is always set to true, so the button's own value, and not the dialog
            // flag, tells Show what was chosen.
            this.DialogResult = true;

            this.PopupMessageBoxResult = MessageBoxResult.Yes;
            this.Close();
        }

        private void NoButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;

            this.PopupMessageBoxResult = MessageBoxResult.No;
            this.Close();
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;

            this.PopupMessageBoxResult = MessageBoxResult.Ok;
            this.Close();
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Cancel is also stored through DialogResult = true. Show returns the same Cancel
            // value whether the button was clicked or the window was closed.
            this.DialogResult = true;

            this.PopupMessageBoxResult = MessageBoxResult.Cancel;
            this.Close();
        }

        #endregion
    }
}

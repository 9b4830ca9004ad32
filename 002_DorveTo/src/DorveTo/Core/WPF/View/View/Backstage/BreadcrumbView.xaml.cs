using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorveTo.Core.Resources.L10N.Common;

namespace DorveTo.Core.WPF.View.View.Backstage
{
    /// <summary>
    /// Interaction logic for BreadcrumbView.xaml
    /// </summary>
    public partial class BreadcrumbView
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Path"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
            nameof(Path), typeof(string), typeof(BreadcrumbView),
            new FrameworkPropertyMetadata(string.Empty, OnPathChanged) { BindsTwoWayByDefault = false });

        /// <summary>
        /// Identifies the <see cref="RootPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RootPathProperty = DependencyProperty.Register(
            nameof(RootPath), typeof(string), typeof(BreadcrumbView),
            new FrameworkPropertyMetadata(string.Empty, OnRootPathChanged) { BindsTwoWayByDefault = false });

        /// <summary>
        /// Identifies the <see cref="CurrentPathIsDefault"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentPathIsDefaultPropery = DependencyProperty.Register(
            nameof(CurrentPathIsDefault), typeof(bool), typeof(BreadcrumbView),
            new FrameworkPropertyMetadata(false, OnCurrentPathIsDefaultChanged) { BindsTwoWayByDefault = false });

        /// <summary>
        /// Identifies the <see cref="BreadcrumbRootImageSourceUri"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BreadcrumbRootImageSourceUriProperty = DependencyProperty.Register(
            nameof(BreadcrumbRootImageSourceUri), typeof(string), typeof(BreadcrumbView),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="WarningMessage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WarningMessageProperty = DependencyProperty.Register(
            nameof(WarningMessage), typeof(string), typeof(BreadcrumbView),
            new FrameworkPropertyMetadata(string.Empty, OnWarningMessageChanged));

        /// <summary>
        /// Identifies the <see cref="MaxPathLength"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxPathLengthProperty = DependencyProperty.Register(
            nameof(MaxPathLength), typeof(int), typeof(BreadcrumbView),
            new UIPropertyMetadata(200));

        /// <summary>
        /// Identifies the <see cref="PickBreadCrumbCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PickBreadCrumbCommandProperty = DependencyProperty.Register(
            nameof(PickBreadCrumbCommand), typeof(ICommand), typeof(BreadcrumbView),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty CreateNewFolderCommandProperty = DependencyProperty.Register(
            nameof(CreateNewFolderCommand), typeof(ICommand), typeof(BreadcrumbView),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty BrowseUpCommandProperty = DependencyProperty.Register(
            nameof(BrowseUpCommand), typeof(ICommand), typeof(BreadcrumbView),
            new UIPropertyMetadata(null));

        #endregion Dependency Properties

        #region Contstructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BreadcrumbView"/> class.
        /// </summary>
        public BreadcrumbView()
        {
            InitializeComponent();
        }

        #endregion Contstructors

        #region Dependency Property Callbacks

        /// <summary>
        /// Gets or sets the path displayed in the bread crumb element.
        /// </summary>
        public string Path
        {
            get => (string)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }

        /// <summary>
        /// Called when the value of <see cref="Path"/> is changed.
        /// </summary>
        /// <param name="d"> The dependency object on which the value changed. </param>
        /// <param name="e"> Arguments for the event. </param>
        private static void OnPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BreadcrumbView)d).RefreshView();
        }

        /// <summary>
        /// Gets or sets the root/selected path.
        /// </summary>
        /// <remarks>
        /// An empty string will result that the root element is the icon for the desktop and all drives are shown in the bread crumb.
        /// </remarks>
        public string RootPath
        {
            get => (string)GetValue(RootPathProperty);
            set => SetValue(RootPathProperty, value);
        }

        /// <summary>
        /// Called when the value of <see cref="RootPath"/> is changed.
        /// </summary>
        /// <param name="d"> The dependency object on which the value changed. </param>
        /// <param name="e"> Arguments for the event. </param>
        private static void OnRootPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BreadcrumbView)d).RefreshView();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current <see cref="Path"/> is the default one.
        /// </summary>
        public bool CurrentPathIsDefault
        {
            get => (bool)GetValue(CurrentPathIsDefaultPropery);
            set => SetValue(CurrentPathIsDefaultPropery, value);
        }

        public static void OnCurrentPathIsDefaultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BreadcrumbView)d).UpdateSetDefaultButtonImage();
        }

        /// <summary>
        /// Gets or sets the URI to an image of the root icon in the bread crumb, if there is one.
        /// </summary>
        public string BreadcrumbRootImageSourceUri
        {
            get => (string)GetValue(BreadcrumbRootImageSourceUriProperty);
            set => SetValue(BreadcrumbRootImageSourceUriProperty, value);
        }

        /// <summary>
        /// Gets or sets an optional warning message to show.
        /// </summary>
        public string WarningMessage
        {
            get => (string)GetValue(WarningMessageProperty);
            set => SetValue(WarningMessageProperty, value);
        }

        private static void OnWarningMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BreadcrumbView breadcrumbView = (BreadcrumbView)d;
            if (string.IsNullOrEmpty(breadcrumbView.WarningMessage))
            {
                breadcrumbView.WarningTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                breadcrumbView.WarningTextBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets the max path length. Longer paths will be truncated.
        /// </summary>
        public int MaxPathLength
        {
            get => (int)GetValue(MaxPathLengthProperty);
            set => SetValue(MaxPathLengthProperty, value);
        }

        /// <summary>
        /// Gets or sets the command used when a segment of the path is picked in the bread crumb.
        /// </summary>
        /// <remarks>
        /// The selected path will be given as an argument to the command.
        /// </remarks>
        public ICommand PickBreadCrumbCommand
        {
            get => (ICommand)GetValue(PickBreadCrumbCommandProperty);
            set => SetValue(PickBreadCrumbCommandProperty, value);
        }

        public ICommand CreateNewFolderCommand
        {
            get => (ICommand)GetValue(CreateNewFolderCommandProperty);
            set => SetValue(CreateNewFolderCommandProperty, value);
        }

        public ICommand BrowseUpCommand
        {
            get => (ICommand)GetValue(BrowseUpCommandProperty);
            set => SetValue(BrowseUpCommandProperty, value);
        }
        #endregion Dependency Property Callbacks

        #region Private Methods

        /// <summary>
        /// Populates the crumbs
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="rootpath">
        /// The root path.
        /// </param>
        /// <param name="maxPathLength">
        /// The max Path Length.
        /// </param>
        /// <returns>
        /// A list of tuples with: full path, path item name and a boolean indicating if the element is the last one in the sequence.
        /// </returns>
        private static List<Tuple<string, string, bool>> GetBreadCrumbs(string rootpath, string path, int maxPathLength)
        {
            // Each tuple holds the full path to pick, the label shown, and whether a separator
            // follows; only the innermost segment gets false.
            var items = new List<Tuple<string, string, bool>>();

            // With no root, the chain walks from the path up to its drive and is topped by a "This
            // PC" entry whose pick path is empty.
            if (string.IsNullOrEmpty(rootpath))
            {
                bool isLast = false;

                // An empty path yields only the "This PC" entry, since the loop never runs.
                DirectoryInfo parent = string.IsNullOrEmpty(path) ? null : new DirectoryInfo(path);
                while (parent != null)
                {
                    var dirName = parent.Name;
                    // A drive root has no parent; if its Name differs from the root's full name,
                    // the root name is used so the drive segment still reads as a drive.
                    if (parent.Parent == null)
                    {
                        if (parent.Name != parent.Root.FullName)
                        {
                            dirName = parent.Root.FullName;
                        }
                    }

                    // Slashes are trimmed so a drive shows without its trailing separator.
                    var itemNameTrimmed = dirName.Trim('\\', '/');
                    // Inserting at the front while walking upward leaves the list ordered from
                    // outermost to innermost.
                    items.Insert(0, new Tuple<string, string, bool>(parent.FullName, itemNameTrimmed, isLast));
                    parent = parent.Parent;

                    // Everything added after the first pass lies above the current folder, so it
                    // is followed by a separator.
                    isLast = true;
                }

                // When the path is empty, isLast is still false, so "This PC" is shown as the
                // final segment.
                items.Insert(0, new Tuple<string, string, bool>(string.Empty, StringResources.ThisPC, isLast));
            }
            else
            {
                if (!string.IsNullOrEmpty(path))
                {
                    bool isLast = false;
                    // Under a root, only the root and the folders beneath it become segments; the
                    // loop stops once GetDirectoryName leaves the root.
                    while (PathHelper.IsSubPathOf(path, rootpath, true))
                    {
                        // GetFileName may return null, which falls back to an empty label.
                        var dirName = System.IO.Path.GetFileName(path)?.TrimEnd('\\', '/') ?? string.Empty;

                        items.Insert(0, new Tuple<string, string, bool>(path, dirName, isLast));
                        path = System.IO.Path.GetDirectoryName(path);

                        isLast = true;
                    }
                }
            }

            // Find if there is any item that excedes the max character length
            int currentLength = 0;
            // The walk runs from the innermost segment outward and adds each label length plus one
            // for the separator. It stops at the first index where the sum reaches maxPathLength.
            // Example: labels of 5, 8 and 10 characters with a limit of 15 add up to 11, then 20,
            // so it stops at index 1.
            int? maxLengthLvl = null;
            for (int i = items.Count - 1; i >= 0; --i)
            {
                var item = items[i];
                currentLength += item.Item2.Length + 1; // +1 = Separator length
                if (currentLength >= maxPathLength)
                {
                    maxLengthLvl = i;
                    break;
                }
            }

            // If the limit is reached only at the innermost segment, nothing is cut, so at least
            // that segment always stays visible.
            if (maxLengthLvl.HasValue == true && maxLengthLvl.Value < items.Count - 1)
            {
                // The ellipsis takes the full path of the first hidden segment, so picking it
                // opens the deepest folder that is hidden.
                var firtsItemsTuple = new Tuple<string, string, bool>(items[maxLengthLvl.Value].Item1, "…", true);

                // This keeps the segments after the cut point. In the example this is index 2
                // alone, shown after the ellipsis.
                items = items.GetRange(maxLengthLvl.Value + 1, items.Count - (maxLengthLvl.Value + 1));
                items.Insert(0, firtsItemsTuple);
            }

            return items;
        }

        /// <summary>
        /// The callback method called when a segment of the path is clicked.
        /// </summary>In either the root or the bread crumb.
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Breadcrumb_OnClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                // Each crumb's DataContext is one tuple from GetBreadCrumbs, and its first item is
                // the path passed to the command.
                if (fe.DataContext is Tuple<string, string, bool> item)
                {
                    // The command is read without a null check, so a crumb that is clicked needs
                    // PickBreadCrumbCommand to be bound.
                    this.PickBreadCrumbCommand.Execute(item.Item1);
                }
            }
        }

        /// <summary>
        /// The callback method called when a dependency property is changed.
        /// </summary>
        private void RefreshView()
        {
            // Browse up button is only enabled if the current path is not the root one.

            bool browseUpIsEnabled;
            // With no root set, going up is possible from any non-empty path, since the top level
            // is "This PC".
            if (string.IsNullOrEmpty(RootPath))
            {
                browseUpIsEnabled = !string.IsNullOrEmpty(this.Path);
            }
            else
            {
                if (string.IsNullOrEmpty(this.Path))
                {
                    browseUpIsEnabled = false;
                }
                else
                {
                    // With a root set, going up is allowed only strictly below the root, so it is
                    // disabled at the root itself.
                    browseUpIsEnabled = PathHelper.IsSubPathOf(this.Path, RootPath, false);
                }
            }

            this.BrowseUpButton.IsEnabled = browseUpIsEnabled;
            // Rebuilt on each Path or RootPath change, so a MaxPathLength change alone does not
            // re-truncate until one of those changes.
            this.BreadcrumbItemsControl.ItemsSource = GetBreadCrumbs(RootPath, this.Path, this.MaxPathLength);
            this.NewFolderButton.IsEnabled = !string.IsNullOrEmpty(this.Path);

            // Any open new-folder editor is closed when the location changes.
            HideCreateFolderControls();

            // Refreshed here as well because the SetDefaultButton icon depends on hover as well as
            // on CurrentPathIsDefault.
            UpdateSetDefaultButtonImage();
        }

        private bool suppressNextReturnKeyUp;

        private void NewFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The button and the editor swap places, and the text is cleared so an earlier name is
            // not reused.
            this.suppressNextReturnKeyUp = Keyboard.IsKeyDown(Key.Return);
            this.NewFolderButton.Visibility = Visibility.Collapsed;
            this.NewFolderControls.Visibility = Visibility.Visible;
            this.NewFolderTextBox.Text = string.Empty;

            NewFolderTextBox.Focus();
        }

        private void CancelNewFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            HideCreateFolderControls();
        }

        private void CreateNewFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The typed name is passed as entered, with no check for empty text; the command
            // receives it as is.
            CreateNewFolderCommand.Execute(NewFolderTextBox.Text);
            HideCreateFolderControls();
        }

        /// <summary>
        /// KeyUp is used, so Return and Escape act when the key is released.
        /// </summary>
        private void NewFolderTextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (this.suppressNextReturnKeyUp)
                {
                    this.suppressNextReturnKeyUp = false;
                    return;
                }

                CreateNewFolderCommand.Execute(NewFolderTextBox.Text);
                HideCreateFolderControls();
            }
            else if (e.Key == Key.Escape)
            {
                HideCreateFolderControls();
            }
        }

        private void HideCreateFolderControls()
        {
            this.NewFolderButton.Visibility = Visibility.Visible;
            this.NewFolderControls.Visibility = Visibility.Collapsed;
        }

        #endregion Private Methods

        /// <summary>
        /// A filled point marks the default path. When the path is not the default, hovering
        /// previews the filled point to hint that clicking sets it.
        /// </summary>
        private void UpdateSetDefaultButtonImage()
        {
            if (CurrentPathIsDefault)
            {
                this.SetDefaultButton.ImageSourceUri = "pack://application:,,,/DorveTo;component/Images/Icons/Point.png";
            }
            else
            {
                this.SetDefaultButton.ImageSourceUri = this.SetDefaultButton.IsMouseOver ?
                    "pack://application:,,,/DorveTo;component/Images/Icons/Point.png" :
                    "pack://application:,,,/DorveTo;component/Images/Icons/HollowPoint.png";
            }
        }

        /// <summary>
        /// Hover changes the icon only while the path is not the default.
        /// </summary>
        private void ImageHeaderButton_MouseEnterOrLeave(object sender, MouseEventArgs e)
        {
            UpdateSetDefaultButtonImage();
        }
    }
}

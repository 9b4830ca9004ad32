using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorveTo.Core.WPF.ViewModel;
using RecentPath = DorveTo.Core.Common.Domain.RecentPath.RecentPath;
using DorveTo.Core.Data.Base.Disposables.Disposable;

namespace DorveTo.Core.WPF.View.View.FilePathSelection
{
    /// <summary>
    /// The <see cref="UserControl"/> class for selecting a local file path, or an URI, 
    /// to specify the terrain for norbelor, 
    /// or to specify the file path for saving the current norbelor project.
    /// </summary>
    public partial class FilePathSelectionControl
    {
        private enum OperationOnFilePath
        {
            Open,
            Save
        }

        private enum FileBrowseDialogFilterType
        {
            Project,
            Terrain
        }

        private enum FilePathSelectionControlTarget
        {
            StartFromTerrainOnComputer,
            OpenProjectFile,
            SaveProjectFileAsInCurrentDirectory,
            SaveProjectFileAs,
        }

        private static readonly string DefaultBrowseDirectory =
            Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        // These DependencyProperty definitions are used to make binding possible
        private static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(FilePathSelectionControl));

        private static readonly DependencyProperty ListCaptionProperty = DependencyProperty.Register(
            nameof(ListCaption), typeof(string), typeof(FilePathSelectionControl));

        private static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable<RecentPath>), typeof(FilePathSelectionControl));

        private static readonly DependencyProperty CanBrowseProperty = DependencyProperty.Register(
            nameof(CanBrowse), typeof(bool), typeof(FilePathSelectionControl));

        private static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(FilePathSelectionControl));

        private static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(
            nameof(ErrorMessage), typeof(string), typeof(FilePathSelectionControl));

        private OperationOnFilePath _operationOnFilePath;

        private FileBrowseDialogFilterType _fileBrowseDialogFilterType;
        private FilePathSelectionControlTarget _filePathSelectionControlTarget;
        private string _browseDirectory;

        /// <summary>
        /// event to notify the item that user has selected on the suggestion list.
        /// </summary>
        public event EventHandler PathSelected;

        /// <summary>
        /// Set the target of this control by the name of the target.
        /// </summary>
        public string FilePathSelectionTarget
        {
            set
            {
                try
                {
                    _filePathSelectionControlTarget = (FilePathSelectionControlTarget)Enum.Parse(
                        typeof(FilePathSelectionControlTarget), value);
                }
                catch (ArgumentException)
                {
                    // Enum.Parse is case-sensitive and also accepts numeric strings, so "1" maps
                    // to OpenProjectFile without error. A null value raises ArgumentNullException,
                    // which this catch does not convert.
                    throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973143356), value));
                }
            }
        }

        /// <summary>
        /// Get the ICommand containing the action which acts on selected file. 
        /// If the command parameter is the selected path, 
        /// There is no need to pass down the path to this control.
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Get or set the caption for the list of recent paths.
        /// </summary>
        public string ListCaption
        {
            get => (string)GetValue(ListCaptionProperty);
            set => SetValue(ListCaptionProperty, value);
        }

        /// <summary>
        /// The uri to the icon image file resource of this control. 
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// The items source of recent paths, 
        /// </summary>
        public IEnumerable<RecentPath> ItemsSource
        {
            get => (IEnumerable<RecentPath>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Set if the browse button is enabled.
        /// </summary>
        public bool CanBrowse
        {
            get => (bool)GetValue(CanBrowseProperty);
            set => SetValue(CanBrowseProperty, value);
        }

        /// <summary>
        /// <para>Get if this file path selection instance has been selected.</para>
        /// <para>An instance is triggered to be selected when the "Enter" key is pressed, or "Browse" button is clicked, or any suggested item in list is clicked.</para>
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Get the error message for the currently selected path.
        /// </summary>
        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }

        /// <summary>
        /// Gets the command to browse and execute the operation supplied for this FilePathSelectionControl.
        /// </summary>
        public ICommand BrowseAndProcessFile => new RelayCommand(DoBrowseAndProcessFile);

        /// <summary>
        /// Gets the command to notify the attached view model that a terrain path is selected.
        /// </summary>
        public ICommand StartFromTerrain => PropertyBindingExtensions.BindProperty(
            new RelayCommand(
                () =>
                {
                    switch (_filePathSelectionControlTarget)
                    {
                        case FilePathSelectionControlTarget.StartFromTerrainOnComputer:
                        case FilePathSelectionControlTarget.OpenProjectFile:
                        case FilePathSelectionControlTarget.SaveProjectFileAsInCurrentDirectory:
                        case FilePathSelectionControlTarget.SaveProjectFileAs:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(
                                $@"{nameof(StartFromTerrain)} not supported for target value: {_filePathSelectionControlTarget.ToString()}");
                    }

                    // Every target is accepted by the switch above, so its only effect is to throw
                    // when the target holds a value outside the enum. In release builds the call
                    // is removed, so the command then does nothing.
                    EnsureCommandHasCorrectParameterType();
                },
                () => IsStartButtonEnabled,
                true),
            this,
            control => control.IsStartButtonEnabled);

        /// <summary>
        /// Is this file path selection instance enabled now?
        /// </summary>
        public bool IsStartButtonEnabled => false;

        /// <summary>
        /// Get or set the target file path to which the selected file is relative, if defined. 
        /// It may be reset by other context aware actions in this class when the ViewModel do not explicitly define the target file path.
        /// </summary>
        private string BrowseDirectory
        {
            // The Personal folder is read once in the static initializer. Setting this to null
            // makes the next read fall back to that default.
            get => _browseDirectory ?? (_browseDirectory = DefaultBrowseDirectory);
            set => _browseDirectory = value;
        }

        /// <summary>
        /// Gets the filter for the file dialog
        /// </summary>
        private string FileBrowseFilter
        {
            get
            {
                switch (_fileBrowseDialogFilterType)
                {
                    case FileBrowseDialogFilterType.Project:

                        // In the Project filter, "All files" is always the second entry. The E57
                        // and LAS entries follow it only when opening, so for save the filter has
                        // exactly two entries.
                        string browseFilter = Teldano.ResourceManager.GetString("Projects_Filter_DorveTo") + " (*.vsprj)|*.vsprj" +
                                              "|All files (*.*)|*.*";
                        // The open/save mode is read when the filter is built. Because the mode is
                        // set on Loaded, a filter built earlier shows the save variant.
                        if (_operationOnFilePath == OperationOnFilePath.Open)
                        {
                            browseFilter += "|" + Teldano.ResourceManager.GetString("Projects_Filter_E57File") + " (*.e57)|*.e57";
                            browseFilter += "|" + Teldano.ResourceManager.GetString("Projects_Filter_LasFile") + " (*.las)|*.las";
                        }

                        return browseFilter;
                    case FileBrowseDialogFilterType.Terrain:
                        // Terrain files are offered only as one combined entry, with no "All
                        // files" option.
                        return Teldano.ResourceManager.GetString("Projects_Filter_TerrainFile") +
                               " (*.vstrn;*.e57;*.las)|*.vstrn;*.e57;*.las";
                    default:
                        throw new ArgumentOutOfRangeException(@"Unsupported browse file filter type: " + _fileBrowseDialogFilterType.ToString());
                }
            }
        }

        /// <summary>
        /// Initialize a new instance of class.
        /// </summary>
        public FilePathSelectionControl()
        {
            InitializeComponent();

            // The DataContext is set on the grid, not the UserControl, so bindings inside the grid
            // resolve against this control. The DataContext the host gives the UserControl stays
            // free for the host's own bindings.
            MainGrid.DataContext = this;

            // The target is applied on Loaded, not when FilePathSelectionTarget is set, so
            // CanBrowse, the filter type and the open/save mode keep their defaults until the
            // control has loaded. If the target is never set, it stays at the first enum value,
            // StartFromTerrainOnComputer.
            Loaded += (sender, args) => { InitializeFilePathSelectionControl(_filePathSelectionControlTarget); };
        }
        /// <summary>
        /// Clears the selection of the path list of this control.
        /// </summary>
        public void UnselectAll()
        {
            PathListBox.UnselectAll();
        }

        /// <summary>
        /// <para>Handle the event triggered when user lift up the left button of mouse after having clicked on the recent item.</para>
        /// </summary>
        /// <param name="sender"><paramref name="sender"/> is an item in the suggested items list, it should be the type <see cref="ListBoxItem"/>.</param>
        /// <param name="e">Some additional information regarding this event.</param>
        public void HandleMouseLeftButtonUpOnListItem(object sender, MouseEventArgs e)
        {
            ListBoxItem listBoxItem = (ListBoxItem)sender;
            // The cast assumes the handler is attached only through the ListBoxItem style in the
            // XAML. Any other sender throws InvalidCastException here, outside the catch in
            // HandleClickOnRecentItem.
            HandleClickOnRecentItem(listBoxItem);
        }

        /// <summary>
        /// <para>Handle the event triggered when user releases a key after having finished pressing this key on the selected recent item.</para>
        /// </summary>
        /// <param name="sender"><paramref name="sender"/> is an item in the suggested items list, it should be the type <see cref="ListBoxItem"/>.</param>
        /// <param name="e">Some additional information regarding this event.</param>
        public void HandleKeyUpOnListItem(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Check if a string is of valid format for server address.
        /// </summary>
        /// <param name="serverAddress">The server address to be examined.</param>
        /// <returns>true if the format of given server address is valid; otherwise false.</returns>
        private static bool IsValidServerAddressFormat(string serverAddress)
        {
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                return false;
            }

            return Regex.Match(
                serverAddress,
                @"^\d{0,3}\.\d{0,3}\.\d{0,3}\.\d{0,3}$")
                .Success;
        }

        /// <summary>
        /// Initialize the property <see cref="CanBrowse"/> according to <param name="filePathSelectionControlTarget"/>.
        /// </summary>
        /// <param name="filePathSelectionControlTarget">the value of this parameter must one of the following: StartFromTerrainOnComputer,
        /// OpenProjectFile, SaveProjectFileAsInCurrentDirectory and SaveProjectFileAs.</param>
        private void InitializeFilePathSelectionControl(FilePathSelectionControlTarget filePathSelectionControlTarget)
        {
            switch (filePathSelectionControlTarget)
            {
                case FilePathSelectionControlTarget.StartFromTerrainOnComputer:
                    _operationOnFilePath = OperationOnFilePath.Open;
                    CanBrowse = true;
                    _fileBrowseDialogFilterType = FileBrowseDialogFilterType.Terrain;
                    break;
                case FilePathSelectionControlTarget.OpenProjectFile:
                    _operationOnFilePath = OperationOnFilePath.Open;
                    _fileBrowseDialogFilterType = FileBrowseDialogFilterType.Project;
                    CanBrowse = true;
                    break;
                // The filter type is left unchanged for this target. FileBrowseFilter then uses
                // whatever value it already had, which is the Project default for a new instance.
                case FilePathSelectionControlTarget.SaveProjectFileAsInCurrentDirectory:
                    _operationOnFilePath = OperationOnFilePath.Save;
                    CanBrowse = false;
                    break;
                case FilePathSelectionControlTarget.SaveProjectFileAs:
                    _operationOnFilePath = OperationOnFilePath.Save;
                    CanBrowse = true;
                    _fileBrowseDialogFilterType = FileBrowseDialogFilterType.Project;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(filePathSelectionControlTarget));
            }
        }

        /// <summary>
        /// Handle the MouseLeftButtonUp event on the ListBoxItem referred by the parameter <param name="clickedListBoxItem"/>.
        /// </summary>
        /// <param name="clickedListBoxItem">The clicked ListBoxItem to select recent item.</param>
        private void HandleClickOnRecentItem(ListBoxItem clickedListBoxItem)
        {
            try
            {
                switch (_filePathSelectionControlTarget)
                {
                    case FilePathSelectionControlTarget.StartFromTerrainOnComputer:
                    case FilePathSelectionControlTarget.OpenProjectFile:
                        {
                            // Every bound item must be a RecentLocalPath at runtime. ItemsSource
                            // is typed as RecentPath, so other subclasses reach the catch below.
                            string pathFullName = ((RecentLocalPath)clickedListBoxItem.DataContext).FullPath;
                            ProcessChosenLocalPath(pathFullName);
                            break;
                        }
                    // Save targets run the same path flow as open targets. Whether the path is
                    // opened or saved is decided by the bound Command.
                    case FilePathSelectionControlTarget.SaveProjectFileAsInCurrentDirectory:
                    case FilePathSelectionControlTarget.SaveProjectFileAs:
                        {
                            string pathFullName = ((RecentLocalPath)clickedListBoxItem.DataContext).FullPath;
                            ProcessChosenLocalPath(pathFullName);
                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException(nameof(_filePathSelectionControlTarget) + ": " + _filePathSelectionControlTarget.ToString());
                        }
                }
            }
            catch (InvalidCastException ice)
            {
                // A recent item whose runtime type name matches this proxy name only logs the cast
                // failure and returns without running the command. Any other data item turns the
                // cast failure into an InvalidOperationException that names the current target.
                if (clickedListBoxItem.DataContext.GetType().FullName == "System.Data.Entity.DynamicProxies.RecentLocalPath")
                {
                    ExceptionReporter.LogException(ice, false);
                }
                else
                {
                    throw new InvalidOperationException(
                        $"{nameof(_filePathSelectionControlTarget)}: {_filePathSelectionControlTarget}, err: {ice.Message}");
                }
            }
        }

        /// <summary>
        /// Invoke the command to browse for files to act. The type of acting file is determined by the <see cref="FileBrowseFilter"/>.
        /// </summary>
        private void DoBrowseAndProcessFile()
        {
            // The control is disabled for the whole operation and enabled again when the scope is
            // disposed, even if the command throws. This also blocks repeated clicks while the
            // command runs.
            using (ActionScope2.Create(() => IsEnabled = false, () => IsEnabled = true))
            {
                string fileFullName = String.Empty;
                // The command receives an empty string here, not a browsed path. A command that
                // executes must therefore handle an empty path.
                ProcessChosenLocalPath(fileFullName);
            }
        }

        /// <summary>
        /// Handle event triggered when a recent path in the suggested path list is clicked or selected by the keyboard.
        /// </summary>
        /// <param name="sender">The list item which triggers this event.</param>
        /// <param name="e">Additional information about the event.</param>
        private void HandleListItemSelected(object sender, RoutedEventArgs e)
        {
            // The Selected event fires when an item becomes selected, whether by mouse, keyboard
            // or code. Selecting the same item again does not raise it, so UnselectAll lets the
            // next choice of that item notify again.
            RaisePathSelected();
        }

        private void ProcessChosenLocalPath(string pathFullName)
        {
            // Command has no default value, so this throws NullReferenceException if the hosting
            // screen binds no command. CanExecute gets the same path argument as Execute, so a
            // command can reject a path before it runs.
            if (Command.CanExecute(pathFullName))
            {
                Command.Execute(pathFullName);
            }
        }

        /// <summary>
        /// Notify the event target of the value of event <see cref="PathSelected"/>.
        /// </summary>
        private void RaisePathSelected()
        {
            // The delegate is read twice. A handler removed on another thread between the check
            // and the call would leave PathSelected null at the call.
            if (PathSelected == null)
            {
                return;
            }

            PathSelected(this, EventArgs.Empty);
        }

        /// <summary>
        /// Examine if the parameter type of the command is the same as the actual argument passed to the command.
        /// </summary>
        [Conditional("DEBUG")]
        private void EnsureCommandHasCorrectParameterType()
        {
            Type expectedParameterType;
            switch (_filePathSelectionControlTarget)
            {
                case FilePathSelectionControlTarget.StartFromTerrainOnComputer:
                    expectedParameterType = typeof(string);
                    break;
                case FilePathSelectionControlTarget.OpenProjectFile:
                    expectedParameterType = typeof(string);
                    break;
                case FilePathSelectionControlTarget.SaveProjectFileAsInCurrentDirectory:
                    expectedParameterType = typeof(string);
                    break;
                case FilePathSelectionControlTarget.SaveProjectFileAs:
                    expectedParameterType = typeof(string);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(_filePathSelectionControlTarget) + @": " + _filePathSelectionControlTarget.ToString());
            }

            var commandType = Command.GetType();
            // Only generic command types are checked. A non-generic ICommand passes whatever
            // parameter type it expects. The check passes if any generic argument equals the
            // expected type, so a command with two generic arguments where one is string also
            // passes.
            if ((commandType.IsGenericType) &&
                !commandType.GetGenericArguments().Contains(expectedParameterType))
            {
                throw new InvalidOperationException(
                    $"Invalid usage for {_filePathSelectionControlTarget}: the command ({commandType}) parameter type is not a (generic) {expectedParameterType}.");
            }
        }

    }
}

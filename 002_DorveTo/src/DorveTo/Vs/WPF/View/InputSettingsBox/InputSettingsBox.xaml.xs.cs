using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fluent;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Vs.WPF.ViewModel.InputMode;
using InputMode = DorveTo.Core.Common.Domain.Input.InputMode;

namespace DorveTo.Vs.WPF.View.InputSettingsBox
{
    /// <summary>
    /// InputSettingsBox.xaml の相互作用ロジック
    /// </summary>
    public partial class InputSettingsBox : UserControl
    {
        /// <summary>
        /// Ensure to setup observable only once.
        /// </summary>
        private bool _focusObservableSubscribedFlag;

        public InputSettingsBox()
        {
            InitializeComponent();
        }

        private void DeltaZRadioButton_OnClicked(object sender, RoutedEventArgs e)
        {
            this.DeltaZSpinner.GiveKeyboardFocus();
        }

        /// <summary>
        /// Set keyboard focus on the delta-z spinner whenever the view model signals it.
        /// </summary>
        private void DeltaZSpinner_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on every show and hide, and each extra Subscribe would focus
            // the spinner once more per signal, so the subscription is made once only.
            if (!_focusObservableSubscribedFlag)
            {
                // If the view model is not the DataContext yet, the flag stays false and the next
                // visibility change tries again.
                if (this.DataContext is InputSettingsViewModel viewModel)
                {
                    viewModel.FocusOnOffsetDeltaZObservable.Subscribe(signal => { this.DeltaZSpinner.GiveKeyboardFocus(); });
                    _focusObservableSubscribedFlag = true;
                }
            }
        }

        /// <summary>
        /// Each radio button sets one InputMode on the EditViewModel it is bound to; a button with
        /// any other DataContext changes nothing.
        /// </summary>
        private void EditOnTerrainRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement source)
            {
                if (source.DataContext is ViewModel.Drawing.EditViewModel editModeViewModel)
                {
                    editModeViewModel.ActiveInputMode = InputMode.OnTerrainEditing;
                }
            }
        }

        private void EditXYRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement source)
            {
                if (source.DataContext is ViewModel.Drawing.EditViewModel editModeViewModel)
                {
                    editModeViewModel.ActiveInputMode = InputMode.XYEditing;
                }
            }
        }

        private void EditZRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement source)
            {
                if (source.DataContext is ViewModel.Drawing.EditViewModel editModeViewModel)
                {
                    editModeViewModel.ActiveInputMode = InputMode.ZEditing;
                }
            }
        }

        private void InterpolateZRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement source)
            {
                if (source.DataContext is ViewModel.Drawing.EditViewModel editModeViewModel)
                {
                    editModeViewModel.ActiveInputMode = InputMode.InterpolateZ;
                }
            }
        }
    }
}

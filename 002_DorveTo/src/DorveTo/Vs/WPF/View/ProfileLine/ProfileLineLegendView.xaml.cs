/*
 * Builds the legend strip of a profile line view in code rather than in XAML. Whenever the legend
 * entries or the addable states are replaced, the strip is cleared and rebuilt against the
 * ProfileLineViewModel found in DataContext. An optional add-state combo box comes first, then one
 * drop-down button per legend entry. Each drop-down holds a Fluent ColorGallery, and picking a
 * colour there is passed back to the view model under that entry's state id.
 */
using Fluent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.View.View.CustomControl;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using System.Windows.Markup;

namespace DorveTo.Vs.WPF.View.ProfileLine
{
    public partial class ProfileLineLegendView : UserControl
    {
        public static readonly DependencyProperty ProfileLegendProperty =
        DependencyProperty.Register(nameof(ProfileLegend), typeof(List<ProfileLegendEntryDataModel>), typeof(ProfileLineLegendView),
            new PropertyMetadata(new List<ProfileLegendEntryDataModel>(), ProfileLegendPropertyChanged));

        public static readonly DependencyProperty AddableStatesProperty =
        DependencyProperty.Register(nameof(AddableStates), typeof(List<KeyValuePair<int, string>>), typeof(ProfileLineLegendView),
            new PropertyMetadata(new List<KeyValuePair<int, string>>(), AddableStatesPropertyChanged));

        public ProfileLineLegendView()
        {
            InitializeComponent();
        }

        public List<ProfileLegendEntryDataModel> ProfileLegend
        {
            get { return (List<ProfileLegendEntryDataModel>)GetValue(ProfileLegendProperty); }
            set { SetValue(ProfileLegendProperty, value); }
        }


        /// <summary>
        /// WPF raises this only when a different list instance is assigned, so adding items to the
        /// existing list does not rebuild the legend.
        /// </summary>
        private static void ProfileLegendPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var legend = source as ProfileLineLegendView;
            legend?.RefreshLegend();
        }

        public List<KeyValuePair<int, string>> AddableStates
        {
            get { return (List<KeyValuePair<int, string>>)GetValue(AddableStatesProperty); }
            set { SetValue(AddableStatesProperty, value); }
        }


        private static void AddableStatesPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var legend = source as ProfileLineLegendView;
            legend?.RefreshLegend();
        }


        private void RefreshLegend()
        {
            // If DataContext is not a ProfileLineViewModel, the method returns before touching the
            // panel, so whatever was built earlier stays visible.
            var profileLineViewModel = DataContext as ProfileLineViewModel;
            if (profileLineViewModel == null) return;
            // Clearing first keeps repeated refreshes from stacking duplicate controls in the
            // panel.
            LegendWrapPanel.Children.Clear();
            // The add combo appears only when a states list exists and the view model allows
            // adding terrain states.
            if (AddableStates != null && profileLineViewModel.AllowAddTerrainState)
            {
                var combo = new AddComboBox();
                combo.Header = StringResources.AddTerrainState;
                combo.AddCommand = profileLineViewModel.AddStateCommand;
                combo.Margin = new Thickness(2, 1, 2, 1);
                combo.VerticalAlignment = VerticalAlignment.Center;
                combo.ItemsSource = AddableStates;
                // With a pair such as (3, "Wet"), the combo shows "Wet" and its selected value is
                // 3, which the add command works with.
                combo.SelectedValuePath = @"Key";
                combo.DisplayMemberPath = @"Value";
                combo.IsEditable = false;
                LegendWrapPanel.Children.Add(combo);
            }
            // Entry buttons follow the combo in list order.
            foreach (var legendEntry in ProfileLegend)
            {
                var dropDown = new ProfileLegendDropDownButton();
                dropDown.Header = legendEntry.StateName;
                dropDown.Color = legendEntry.SelectedColor;
                dropDown.AllowRemove = legendEntry.AllowRemoveEntry;
                dropDown.Margin = new Thickness(2,1,2,1);
                dropDown.RemoveCommand = legendEntry.RemoveEntryCommand;

                var picker = new ColorGallery
                {
                    ThemeColorsSource  = legendEntry.PresetColors,
                    Mode = ColorGalleryMode.ThemeColors,
                    IsAutomaticColorButtonVisible = false,
                    IsNoColorButtonVisible = false,
                    SelectedColor = legendEntry.SelectedColor
                };
                // The handler captures this entry and the view model. A colour is forwarded only
                // when the gallery has one, so clearing the selection sends nothing.
                picker.SelectedColorChanged += (sender, e) =>
                {
                    var color = picker.SelectedColor;
                    if (color != null)
                        profileLineViewModel.SetStateColor(legendEntry.StateId, color.Value);
                };
                dropDown.Items.Add(picker);
                LegendWrapPanel.Children.Add(dropDown);
            }
        }
    }
}

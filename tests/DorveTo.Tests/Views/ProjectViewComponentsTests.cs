using System;
using DorveTo.Core.WPF.ViewModel;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Showing the profile view and the material editor (the status bar's toggles): the view model
    /// asks the project view's components for the change, and shows what they report back; the
    /// profile tools read the same profile view state.
    /// </summary>
    public class ProjectViewComponentsTests
    {
        private readonly ObservableToggle _components = new ObservableToggle();
        private readonly ProjectViewComponentsViewModel _viewModel;

        public ProjectViewComponentsTests()
        {
            _viewModel = new ProjectViewComponentsViewModel(new AppState(), _components, _components);
        }

        [Fact]
        public void TheProfileViewToggleShowsTheViewAndTheProfileToolsSeeIt()
        {
            _viewModel.ToggleShowProfileViewCommand.Execute(null);

            Assert.True(_viewModel.ShowProfileView);
            Assert.True(((IToggleState)_components).IsToggled());

            _viewModel.ToggleShowProfileViewCommand.Execute(null);

            Assert.False(_viewModel.ShowProfileView);
            Assert.False(((IToggleState)_components).IsToggled());
        }

        [Fact]
        public void AProfileToolThatOpensTheProfileViewShowsIt()
        {
            ((IToggleState)_components).SetToggled(true);

            Assert.True(_viewModel.ShowProfileView);
        }

        [Fact]
        public void TheMaterialEditorIsShownWhenTheUserSetsItAndHiddenAgain()
        {
            Assert.True(_viewModel.AllowShowMaterialEditor);

            _viewModel.ShowMaterialEditor = true;
            bool shown = false;
            ((IObservableFlags)_components).ObserveBusy().Subscribe(value => shown = value);
            Assert.True(shown);

            _viewModel.ToggleShowMaterialEditorCommand.Execute(null);

            Assert.False(shown);
            Assert.False(_viewModel.ShowMaterialEditor);
        }
    }
}

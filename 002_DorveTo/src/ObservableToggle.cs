using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

/// <summary>
/// Keeps the shown/hidden state of the project view's components and reports each change (as
/// IObservableFlags). The profile view's state is also the toggle that the profile tools read and
/// set.
/// </summary>
internal sealed class ObservableToggle : IAsyncToggle2, IToggleState, IObservableFlags
{
    private readonly BehaviorSubject<bool> _showProfileView = new BehaviorSubject<bool>(false);
    private readonly BehaviorSubject<bool> _showMaterialEditor = new BehaviorSubject<bool>(false);
    private readonly BehaviorSubject<bool> _allowShowMaterialEditor = new BehaviorSubject<bool>(true);
    private readonly BehaviorSubject<bool> _renderSelectionSet = new BehaviorSubject<bool>(true);

    public Task UpdateShowProfileView(bool show)
    {
        SetToggled(show);
        return Task.CompletedTask;
    }

    public Task UpdateShowMaterialEditor(bool show)
    {
        if (_showMaterialEditor.Value != show) _showMaterialEditor.OnNext(show);
        return Task.CompletedTask;
    }

    public Task RenderSelectionSetAsync(bool render)
    {
        if (_renderSelectionSet.Value != render) _renderSelectionSet.OnNext(render);
        return Task.CompletedTask;
    }

    /// <summary>Whether the material editor may be shown.</summary>
    public IObservable<bool> ObserveEnabled() => _allowShowMaterialEditor.AsObservable();

    /// <summary>Whether the profile view is shown.</summary>
    public IObservable<bool> ObserveVisible() => _showProfileView.AsObservable();

    /// <summary>Whether the material editor is shown.</summary>
    public IObservable<bool> ObserveBusy() => _showMaterialEditor.AsObservable();

    public bool IsToggled() => _showProfileView.Value;

    public void SetToggled(bool toggled)
    {
        if (_showProfileView.Value != toggled) _showProfileView.OnNext(toggled);
    }

    public IObservable<bool> ToggleStream() => _showProfileView.AsObservable();
}

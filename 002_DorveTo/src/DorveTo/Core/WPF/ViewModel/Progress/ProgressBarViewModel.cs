using PostSharp.Patterns.Model;

namespace DorveTo.Core.WPF.ViewModel.Progress;

/// <summary>
/// PostSharp weaves change notification into the property setters, so bound views refresh even
/// though the setters here only assign the field.
/// </summary>
[NotifyPropertyChanged]
public class ProgressBarViewModel
{
    private string? _title;
    private string? _progressText;

    protected ProgressBarViewModel()
    {
    }

    protected ProgressBarViewModel(string? caption, string? message)
    {
        this.Title = caption;
        this.ProgressText = message;
    }

    public string? Title
    {
        get => this._title;
        private set => this._title = value;
    }

    public string? ProgressText
    {
        get => this._progressText;
        private set => this._progressText = value;
    }

    /// <summary>
    /// Both texts are fixed at creation because the setters are private.
    /// </summary>
    public static ProgressBarViewModel Create(string? caption, string? message) => new(caption, message);
}

/*
 * Holds a caption and a progress message for a progress display. PostSharp's NotifyPropertyChanged
 * aspect raises change notifications when either property is set, and outside code builds
 * instances through Create because the constructors are protected.
 */
using PostSharp.Patterns.Model;

namespace DorveTo.Core.WPF.ViewModel.Progress;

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
        set => this._title = value;
    }

    public string? ProgressText
    {
        get => this._progressText;
        set => this._progressText = value;
    }

    /// <summary>
    /// Null caption or message is stored unchanged.
    /// </summary>
    public static ProgressBarViewModel Create(string? caption, string? message) => new(caption, message);
}

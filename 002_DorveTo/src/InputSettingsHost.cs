/*
 * Wraps an input-settings view model that is created from a factory on first use. When notified,
 * it starts the Z offset-delta setting on that view model. The PostSharp Dispatched attribute runs
 * the notification on the object's dispatcher thread.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;

using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;

using DorveTo.Vs.WPF.ViewModel.InputMode;

internal sealed class InputSettingsHost : Notifier {
    private readonly Func<InputSettingsViewModel> settingsFactory;

    private InputSettingsViewModel settings;

    public InputSettingsHost(Func<InputSettingsViewModel> settings) {
        this.settingsFactory = settings;
    }

    private InputSettingsViewModel Settings {
        get {
            // The factory runs only on first access, and the view model is kept afterward.
            if (this.settings == null) {
                this.settings = this.settingsFactory();
            }
            return this.settings;
        }
    }

    [Dispatched]
    Task Notifier.NotifyAsync() {
        this.Settings.StartSettingOffsetDeltaZ();
        // The work is done synchronously, so an already completed task is returned.
        return Task.CompletedTask;
    }
}

/*
 * Sends viewport-setting calls to the WPF application dispatcher and builds the IViewportSettings
 * target from a supplied factory only when it is first needed.
 */
using System;
using System.Threading.Tasks;
using App.Views;

public sealed class ValueCache
{
    private readonly Lazy<IViewportSettings> _ss_rmap;
    /// <summary>
    /// Map is read only inside dispatched actions, so the factory runs on the dispatcher thread.
    /// </summary>
    public ValueCache(Func<IViewportSettings> map)
    {
        this._ss_rmap = new Lazy<IViewportSettings>(map);
    }
    private IViewportSettings Map
    {
        get
        {
            return this._ss_rmap.Value;
        }
    }
    public Task SetCashOnUiAsync(IntPtr handle)
    {
        return this.ExcuteAsync(() => this.Map.SetCash(handle));
    }

    public void SetValueOnUi(int key, double depth)
    {
        // Queues the update without awaiting it, so this method returns before the dispatcher runs
        // it.
        this.ExcuteAsync(() => this.Map.SetValue(key, depth));
    }

    private Task ExcuteAsync(Action act)
    {
        var tnf = System.Windows.Application.Current.Dispatcher;
        return tnf.InvokeAsync(act).Task;
    }
    private Task<T> ExcuteAsync<T>(Func<T> act)
    {
        var tnf = System.Windows.Application.Current.Dispatcher;
        return tnf.InvokeAsync(act).Task;
    }
}

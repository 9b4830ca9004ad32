/*
 * Controls graphics: initialize, shut down, suspend, resume and refresh, plus applying one
 * GraphicsSetting at a time.
 */
using DorveTo.Core.Common.Domain.Graphics;

internal interface IGraphicsController
{
    void Initialize();
    void Shutdown();
    void Resume();
    void Suspend();
    void Refresh();
    void ApplyGraphicsSetting(GraphicsSetting setting);
}

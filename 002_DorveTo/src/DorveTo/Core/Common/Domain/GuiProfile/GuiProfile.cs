/*
 * Four GUI profiles, from Valley (0) to Peak (3).
 */
namespace DorveTo.Core.Common.Domain.GuiProfile
{
    enum GuiProfile
    {
        Valley,
        Ridge,
        Mountain,
        Peak
    }
}

/*
 * Serializable graphics quality levels Low, Normal and High, valued 0 to 2.
 */
namespace DorveTo.Core.Common.Domain.Graphics
{
    using System;

    [Serializable]
    enum GraphicsSetting
    {
        Low,
        Normal,
        High,
    }
}

/*
 * A Fluent ribbon group box that sets its default style key to its own type, so it takes its own
 * style instead of the base one.
 */
using Fluent;

namespace DorveTo.Core.WPF.View.View.CustomControl
{
    /// <summary>
    /// 体積計算のリボンで使用する少し小さいグループボックス
    /// </summary>
    public class VolumeRibbonGroupBox : RibbonGroupBox
    {
        public VolumeRibbonGroupBox()
        {
            DefaultStyleKey = typeof(VolumeRibbonGroupBox);
        }
    }
}

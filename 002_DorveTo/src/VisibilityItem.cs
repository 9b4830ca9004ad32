/*
 * Base element whose IsVisible lives in its property collection under PropertyType.IsVisible; the
 * getter unboxes the stored value, so that value has to be a bool.
 */
using DorveTo.Core.Common.Domain.Property;

internal abstract class VisibilityItem : ElementBase, IVisibleItem, IPropertyProvider
{
    protected VisibilityItem(params ItemProperty[] properties) : base(properties)
    {
    }

    /// <summary>
    /// 画面表示要素として表示するかどうかを取得もしくは設定します。
    /// </summary>
    public bool IsVisible
    {
        get => (bool)GetProperties()[PropertyType.IsVisible].Value;
        set => GetProperties()[PropertyType.IsVisible].Value = value;
    }
}

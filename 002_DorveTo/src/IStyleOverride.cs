/// <summary>
/// Style override with an active flag, an optional font color and size, bold, and visitor
/// acceptance.
/// </summary>
internal interface IStyleOverride
{
    bool IsActive();
    DorveTo.Core.Common.Toolkit.Color.Color? GetFontColor();
    DorveTo.Core.Common.Domain.Drawing.TextSize? GetAnnotationSize();
    bool IsBold();
    void Accept(ItemVisitorBase2 visitor);
}

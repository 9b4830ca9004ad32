using System;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Serializable so the style can be stored with the plan's other data.
/// </summary>
[Serializable]
internal sealed class SurveyLineStyle
{
    public int StateId { get; set; }

    public Color LineColor { get; set; }
}

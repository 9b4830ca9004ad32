using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Colour layer exposing the colour used where no data exists and the no-data tolerance byte.
/// </summary>
internal interface IColorLayer : ILabelSource, IDocumentPart, IDescribable, IInputStatus, IVisibleItem, IPropertyProvider, AnchorSource
{
    Color NoDataColor { get; }

    byte GetNoDataTolerance();

    float GetImageTransparency();
}

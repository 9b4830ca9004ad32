using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// A text label of the 3D scene (GeometryFactory.CreateText hands it to the overlay service): its
/// parsed text, place, size, colour, font style, text style and background, and its visible and
/// active states. The glyph mesh is the renderer's work, which this build doesn't have: as a plain
/// stand-in it keeps the label's state and gives empty vertex buffers.
/// </summary>
internal sealed class EtdArgs : IShapeProperties, ITextShape
{
    private readonly Subject<bool> activeChanges = new Subject<bool>();
    private readonly float size;
    private readonly FontStyle fontStyle;
    private readonly ITextStyle textStyle;
    private readonly bool whiteBackground;
    private List<HslTextParseResult> content;
    private Vector34 material;
    private Color color;
    private float opacity = 1f;
    private bool visible = true;
    private bool active;

    public EtdArgs(List<HslTextParseResult> content, Vector34 position, float size, Color color, FontStyle fontStyle, ITextStyle textStyle, bool whiteBackground)
    {
        this.content = content;
        this.material = position;
        this.size = size;
        this.color = color;
        this.fontStyle = fontStyle;
        this.textStyle = textStyle;
        this.whiteBackground = whiteBackground;
    }

    public void SetActive(bool value)
    {
        active = value;
        activeChanges.OnNext(value);
    }

    public IObservable<bool> ActiveChanges() => activeChanges;

    public bool IsActive() => active;

    public bool IsHidden() => !visible;

    public Vector34 GetMaterial() => material;

    public void SetContent(List<HslTextParseResult> items) => content = items;

    public void SetMaterial(Vector34 value) => material = value;

    public void SetColor(Color value) => color = value;

    public void SetOpacity(float value) => opacity = value;

    public void SetVisible(bool value) => visible = value;

    public int GetIndex() => 0;

    public ushort[] GetIndices() => new ushort[0];

    public float[] GetPositions() => new float[0];

    public byte[] GetColors() => new byte[0];

    public float[] GetNormals() => new float[0];

    public float[] GetUVs() => new float[0];

    public byte[] GetBytes() => new byte[0];

    public FontStyle GetFontStyle() => fontStyle;

    public ITextStyle GetSettingsState() => textStyle;

    public string GetDocumentName() => null;
}

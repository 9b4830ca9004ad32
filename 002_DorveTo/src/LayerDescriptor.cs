/*
 * An immutable description of a layer. Its id, name, colour, frame source, visibility and dirty
 * flag are fixed in the constructor and only read back through getters and properties. The alias
 * pins Color to the toolkit colour type, not any other Color.
 */
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class LayerDescriptor
{
    private readonly int id;

    private readonly string name;
    private readonly Color color;
    private readonly ReadOnlyFrameList source;
    private readonly bool isVisible;
    private readonly bool isDirty;

    public LayerDescriptor(int id, string name, Color color, ReadOnlyFrameList source, bool isVisible, bool isDirty)
    {
        this.id = id;
        this.name = name;
        this.color = color;
        this.source = source;
        this.isVisible = isVisible;
        this.isDirty = isDirty;
    }

    public int GetLayerId()
    {
        return id;
    }

    public string Name => name;

    public Color Color => color;

    public ReadOnlyFrameList GetSource()
    {
        return source;
    }

    public bool GetVisible()
    {
        return isVisible;
    }

    public bool IsDirty => isDirty;
}

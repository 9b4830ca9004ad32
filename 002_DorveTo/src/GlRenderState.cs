using System.Collections.Generic;

/// <summary>
/// Plain stand-in for the renderers' shared OpenGL state (the device state this repository lacks):
/// it records the shader programs hooked into it and the uniform each renderer names, reports no
/// optional GPU feature as on, and draws nothing.
/// </summary>
internal sealed class GlRenderState : IIntegerCommands, IFlagSource
{
    private readonly Dictionary<string, int> programs = new Dictionary<string, int>();
    private readonly Dictionary<int, int> uniforms = new Dictionary<int, int>();

    public void SetMode(int value) => programs["mode"] = value;

    public void SetLevel(int value) => programs["level"] = value;

    public void SetIndex(int value) => programs["index"] = value;

    public void SetCount(int value) => programs["count"] = value;

    public void SetOffset(int value) => programs["offset"] = value;

    public bool IsFlagSet() => false;

    public bool IsPending() => false;

    public bool IsEnabled() => false;

    public float GetScale() => 1f;

    public void Refresh() => uniforms.Clear();

    public void SetRange(int start, int end) => uniforms[start] = end;
}

namespace DorveTo.Vs.Engine.Feature.Contract.Transform
{
    /// <summary>
    /// How selected lines and boundaries are simplified: by their plan shape only, or with their
    /// heights too.
    /// </summary>
    internal enum SimplifyType
    {
        SimplifyIn2D,
        SimplifyIn3D
    }
}

/// <summary>
/// Reads the offset, angle and profile; the Z offset method can be read and written.
/// </summary>
internal interface IOffsetSettings {
    double GetOffset();
    Angle GetAngle();
    AnalysisProfile GetProfile();
    DorveTo.Core.Common.Domain.Input.OffsetZMethod GetOffsetZMethod();
    void SetOffsetZMethod(DorveTo.Core.Common.Domain.Input.OffsetZMethod method);
}

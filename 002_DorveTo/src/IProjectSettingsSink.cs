/// <summary>
/// Receives project settings: a horizontal coordinate system and naming rules keyed by project item
/// type.
/// </summary>
interface IProjectSettingsSink {
    void SetCoordinateSystem(DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem coordinateSystem);
    void SetNamingRules(System.Collections.Generic.Dictionary<DorveTo.Core.Common.Domain.Project.ProjectItemType, DorveTo.Core.Common.Domain.NamingInfo.NamingInfo> namingRules);
}

using DorveTo.Core.Common.Domain.Project;

/// <summary>
/// The name and number a new item of a kind takes, as the project's naming rules set them: the
/// kind's descriptor, and its number only while numbering is on for that kind.
/// </summary>
internal sealed class ProjectItemNamer : IProjectItemNamer
{
    private readonly IProjectNamingSettings namingSettings;

    public ProjectItemNamer(IProjectNamingSettings namingSettings)
    {
        this.namingSettings = namingSettings;
    }

    public string GetTypeName(ProjectItemType itemType)
    {
        return namingSettings.GetNamingInfo(itemType).Descriptor;
    }

    public int? GetTypeOrder(ProjectItemType itemType)
    {
        var namingInfo = namingSettings.GetNamingInfo(itemType);
        return namingInfo.UseNumber ? namingInfo.Number : (int?)null;
    }
}

/// <summary>
/// Describes an entity by a title, a description and an icon given as a QualifiedTypeName.
/// </summary>
public interface IEntityInfo
{
    string GetTitle();
    string GetDescription();
    QualifiedTypeName GetIcon();
}

/// <summary>
/// Applies and describes ClientConstants changes, reports a status string, and can be reset.
/// </summary>
internal interface IChangeTracker
{
    void ApplyChange(ClientConstants change);
    string DescribeChange(ClientConstants change);
    string GetStatus();
    void Reset();
}

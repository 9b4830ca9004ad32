/// <summary>
/// How a member's default value is handled; Populate fills a member that the input lacks with its
/// default when read.
/// </summary>
internal enum ValueAlignment
{
    Populate = 2
}

using System.Threading.Tasks;

/// <summary>
/// Four commands run in order of rank: the first for the lowest tier (Valley) up to the fourth for
/// the highest (Peak). RibbonViewSwitcher shows the tier's ribbon with each.
/// </summary>
internal interface IAsyncCommandSet
{
    Task RunFirstCommand();

    Task RunSecondCommand();

    Task RunThirdCommand();

    Task RunFourthCommand();
}

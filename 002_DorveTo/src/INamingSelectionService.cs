using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.NamingInfo;

/// <summary>
/// The naming of the active structure kind: its descriptor, its number and whether the number is
/// used, and the updates of the names of the selected items.
/// </summary>
internal interface INamingSelectionService
{
    /// <summary>The naming of the active kind; null while no kind is active.</summary>
    IObservable<NamingInfo> NamingInfoChanged { get; }

    Task Rename(string name);

    Task ApplyDescriptors();

    Task ApplyTypes();

    Task SetItemIndex(int index);

    Task SetItemEnabled(bool enabled);
}

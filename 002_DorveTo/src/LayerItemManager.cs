/*
 * Adapts a list selection of layer groups (`branch`) to the `IOptionCatalog` interface. Options
 * are (index, name) pairs. Entries with index -1 always come first, and the rest are sorted by
 * name. A fresh list is pushed whenever the `log` source emits versioned items or the branch
 * selection changes. Create, rename, delete and reset work directly on `branch`. Delete and reset
 * look up the affected entities through `pullTask` and `layerTask`. Multi-item changes run inside
 * a `messenger.DeferChanges` scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MessageBox;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class LayerItemManager : IOptionCatalog
{
	#region Constructors

	public LayerItemManager(IDrawingStateSource log, IListSelection branch, IFileDialogService dialogService, IObservableList messenger, IStyleWriter branchManager,
		IEntityVisitor identityToNameMap, IItemCollection3 ignoredPositionRule, IDataProvider pullTask, IEventStreamProvider layerTask)
	{
		this.branch = branch;
		this.dialogService = dialogService;
		this.messenger = messenger;
		this.branchManager = branchManager;
		this.identityToNameMap = identityToNameMap;
		this.ignoredPositionRule = ignoredPositionRule;
		this.pullTask = pullTask;
		this.layerTask = layerTask;

		// Exposed unchanged through `CountChanges`, so that method reports the branch's index
		// changes rather than any count.
		notifyCurrentLayerGroupChange = branch.IndexChanges();

		// Both sources discard their payload and rebuild the whole list from the current
		// selection, so an emission from either one yields a complete snapshot.
		notifyGroupsChanged = Observable.Merge(log.GetVersionedItems()
																.Select(_Pri_UpdateCurrentLayerGroups),
			branch.SelectionChanges()
				.Select(
					(ObservableBoolean l) =>
					{
						return _Pdn_LayerGroups();
					}));
	}

	#endregion

	#region Implementation of IOptionCatalog

	/// <inheritdoc />
	IObservable<IReadOnlyList<KeyValuePair<int, string>>>
		IOptionCatalog.OptionsChanges() =>
		GetLayerGroups();

	/// <inheritdoc />
	IObservable<int> IOptionCatalog.CountChanges() => GetCurrentSelectedLayerGroup();

	/// <inheritdoc />
	Task<bool> IOptionCatalog.ValidateName(string mdai_name) => CreateLayerGroup(mdai_name);

	/// <inheritdoc />
	Task IOptionCatalog.SaveChangesAsync() => _Pdn_Refresh();

	/// <inheritdoc />
	Task<bool> IOptionCatalog.TryRenameItem(int mdai, string new_name) =>
		UpdateLayerGroupName(mdai, new_name);

	/// <inheritdoc />
	Task IOptionCatalog.DeleteItemAsync(int mdai) => DeleteLayerGroup(mdai);

	/// <inheritdoc />
	Task IOptionCatalog.ResetAsync() => SubdivideLayerGroups();

	#endregion

	#region data members

	private readonly IFileDialogService dialogService;
	private readonly IListSelection branch;
	private readonly IObservableList messenger;

	private readonly IStyleWriter branchManager;
	private readonly IEntityVisitor identityToNameMap;

	private readonly IItemCollection3
		ignoredPositionRule;

	private readonly IObservable<IReadOnlyList<KeyValuePair<int, string>>> notifyGroupsChanged;
	private readonly IObservable<int> notifyCurrentLayerGroupChange;

	private readonly IDataProvider pullTask;
	private readonly IEventStreamProvider layerTask;

	#endregion

	private IObservable<IReadOnlyList<KeyValuePair<int, string>>>
		GetLayerGroups() => notifyGroupsChanged;

	private IReadOnlyList<KeyValuePair<int, string>>
		_Pri_UpdateCurrentLayerGroups(
		IReadOnlyList<IVersionedItem> _)
	{
		return _Pdn_LayerGroups();
	}

	private IReadOnlyList<KeyValuePair<int, string>>
		_Pdn_LayerGroups()
	{
		// Only indices that `branch` reports as selected become options, each paired with its
		// current name.
		List<KeyValuePair<int, string>> projectsGroup = branch.GetSelectedIndices()
																.Select(mdai_id => new KeyValuePair<int, string>(mdai_id,
																	branch.GetNameAt(mdai_id)))
																.ToList();

		// For selected indices [4, -1, 2], the result is (-1, name) followed by 4 and 2 in the
		// order `VersionStringComparer` gives their names. The -1 entries keep their original
		// relative order.
		List<KeyValuePair<int, string>> applicationGroup = projectsGroup.Where(l => l.Key == -1)
																.ToList();
		List<KeyValuePair<int, string>> projectGroup = projectsGroup.Where(l => l.Key != -1)
																.ToList();

		return applicationGroup.Concat(projectGroup.OrderBy(l => l.Value, (IComparer<string>)VersionStringComparer.GetInstance()))
								.ToList();
	}

	private IObservable<int> GetCurrentSelectedLayerGroup() => notifyCurrentLayerGroupChange;

	private async Task<bool> CreateLayerGroup(string mdai_name)
	{
		ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(),
			@",9e;E-ROj#",
			new object[] { StringResolver.ResolveString(-1973155231) });

		// Trimming happens first, so a whitespace-only name becomes empty and is rejected with
		// false before any lookup.
		mdai_name = mdai_name.Trim();

		if (mdai_name == string.Empty)
		{
			return false;
		}

		// Whatever `IndexOfName` returns goes straight to `SetFocusIndex`. Any non-empty name
		// yields true.
		int mdai_identity = branch.IndexOfName(mdai_name);

		branch.SetFocusIndex(mdai_identity);

		return true;
	}

	private Task _Pdn_Refresh()
	{
		// Each selected group other than -1 whose `pullTask` entity list is empty gets `SelectAt`
		// called. All of these calls share one deferred change scope.
		IList<int> layerGroupIdentities = branch.GetSelectedIndices();
		using (messenger.DeferChanges())
		{
			foreach (int layerGroup in layerGroupIdentities)
			{
				if (layerGroup == -1)
				{
					continue;
				}

				if (pullTask.GetEntityAt(layerGroup)
										.Count ==
					0)
				{
					branch.SelectAt(layerGroup);
				}
			}
		}

		return Task.CompletedTask;
	}

	private async Task<bool> UpdateLayerGroupName(
		int mdai,
		string new_name)
	{
		ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(),
			@",9e;E-ROj#",
			new object[] { StringResolver.ResolveString(-1973155308) });

		// An unchanged name skips `SetNameAt` and still reports true. This method never returns
		// false.
		if (branch.GetNameAt(mdai) ==
			new_name)
		{
			return true; //no name change do nothing
		}

		branch.SetNameAt(mdai,
			new_name);

		return true;
	}

	private async Task DeleteLayerGroup(int mdai)
	{
		ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(),
			@",9e;E-ROj#",
			new object[] { StringResolver.ResolveString(-1973155216) });

		// Unselected indices are ignored silently.
		if (!branch.IsSelectedAt(mdai))
		{
			return;
		}

		// Index -1 is never deleted. The user only sees the `DeleteRootMessage` dialog, and the
		// method returns.
		if (mdai == -1)
		{
			await dialogService.RenameAsync(
				DorveTo.Core.Resources.L10N.Biz.GroupLayerResources.DeleteRootMessage,
				DorveTo.Core.Resources.L10N.Common.StringResources.DeleteLayer);
			return;
		}

		bool
			pullingLayerUntilAllDeletedFinish = false;
		bool
			deleteFromDisk = false;

		// Collects the name of every `layerTask` item for which `pullTask.GetEntityRange(mdai,
		// item)` has at least one entry.
		IList<int> layerGroups = layerTask.GetItems();
		List<string> dependentLayers = new List<string>();
		foreach (int layerGroup in layerGroups)
		{
			if (pullTask.GetEntityRange(mdai, new int?(layerGroup)).Any())
			{
				dependentLayers.Add(layerTask.GetNameAt(layerGroup));
			}
		}

		if (dependentLayers.Any())
		{
			string layerNames = string.Empty;
			// Each name is prefixed with the same resolved string, and one more resolved string is
			// appended after the last name. The result fills the message template.
			for (int i = 0; i < dependentLayers.Count; i++)
			{
				layerNames = string.Concat(layerNames, StringResolver.ResolveString(-1973155314), dependentLayers[i]);
			}

			layerNames += StringResolver.ResolveString(-1973052241);

			MessageBoxResult dialog_result = await dialogService.ShowMessageBoxAsync(
						string.Format(DorveTo.Core.Resources.L10N.Biz.GroupLayerResources.DeleteLayerAndItemsMessage2, layerNames),
						DorveTo.Core.Resources.L10N.Common.StringResources.DeleteLayer);
			// Ok or Yes removes the group's layers through `identityToNameMap`. No keeps the
			// layers but sets their width to -1. Cancel leaves everything unchanged. Any other
			// result throws.
			switch (dialog_result)
			{
				case MessageBoxResult.Ok:
				case MessageBoxResult.Yes:
					pullingLayerUntilAllDeletedFinish = true;
					deleteFromDisk = true;
					break;
				case MessageBoxResult.No:
					deleteFromDisk = true;
					break;
				case MessageBoxResult.Cancel:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		else
		{
			// With no dependent layers, no dialog is shown, and the width -1 path below is taken.
			deleteFromDisk = true;
		}

		if (deleteFromDisk)
		{
			// The item changes and the final SelectAt run inside one DeferChanges scope, so
			// listeners see a single batched update instead of one per item.
			using (messenger.DeferChanges())
			{
				IReadOnlyList<IPropertyProvider> layers =
					pullTask.GetEntityAt(
						mdai);
				// Either branch ends with `SelectAt(mdai)`, inside the same deferred scope as the
				// item changes.
				if (pullingLayerUntilAllDeletedFinish)
				{
					identityToNameMap.Remove(layers);
				}
				else
				{
					foreach (IPropertyProvider layer in layers)
					{
						branchManager.SetItemWidth(layer,
							-1);
					}
				}

				branch.SelectAt(mdai);
			}
		}
	}

	private Task SubdivideLayerGroups()
	{
		ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(),
			@",9e;E-ROj#",
			new object[] { StringResolver.ResolveString(-1973155294) });

		// The selected count itself is used as the group index. If that index is not selected,
		// nothing changes.
		int nodeLayerIdentity = branch.GetSelectedCount();
		if (!branch.IsSelectedAt(nodeLayerIdentity))
		{
			return Task.CompletedTask;
		}

		// This is a lazy query, so it is enumerated only inside the deferred scope below. Every
		// item's `SelectedItem` then gets its width set to that index.
		IEnumerable<IPropertyProvider> selectedLayers = ignoredPositionRule.GetItems()
																.Select(i => i.SelectedItem);

		using (messenger.DeferChanges())
		{
			foreach (IPropertyProvider layer in selectedLayers)
			{
				branchManager.SetItemWidth(layer, nodeLayerIdentity);
			}
		}

		return Task.CompletedTask;
	}
}

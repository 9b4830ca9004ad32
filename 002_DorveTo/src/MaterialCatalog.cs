/*
 * Keeps a catalog of materials keyed by int id, along with a selected id, a name string, a flag
 * and a color. Every change is pushed to subscribers through Rx subjects and followed by a Flush
 * on the injected flushable. Adding, replacing and removing materials go through the
 * Create*Machine methods. Each applies its change at once and returns a closure that applies the
 * inverse and returns the next inverse. That closure is handed to the undo manager's Record, so
 * undo and redo can alternate indefinitely. Refresh wipes the catalog outside that undo chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class MaterialCatalog : IMaterialPalette, IMaterialNotifier
{
    readonly IUndoManager eventService;
    readonly IFlushable operationStateMachine;
    readonly IDictionary<int, Material> materials;
    readonly ISubject<Tuple<int?, Material>> materialSelectionChanges = new Subject<Tuple<int?, Material>>();
    readonly ISubject<Tuple<int, Material>> materialData = new Subject<Tuple<int, Material>>();
    readonly ISubject<IReadOnlyList<Tuple<int, Material>>> materialDictionaryChanges = new Subject<IReadOnlyList<Tuple<int, Material>>>();
    readonly ISubject<string> nameChanges = new Subject<string>();
    readonly ISubject<bool> partialTPUEnabledChanges = new Subject<bool>();
    readonly ISubject<Color> noDataColorChanges = new Subject<Color>();
    string partialTPUMaterial;
    bool partialTPUEnabled;
    int? pickerMaterial;
    Color noDataColor;
    /// <summary>
    /// This is the next id to hand out. Removals do not lower it, so ids are not reused until
    /// Refresh resets it to 0.
    /// </summary>
    int serialId;

    readonly IObservable<IReadOnlyList<Tuple<int, Material>>> materialDictionaryChangesObservable;
    readonly IObservable<string> nameChangesObservable;
    readonly IObservable<bool> partialTPUEnabledChangesObservable;
    readonly IObservable<Color> noDataColorChangedObservable;

    public MaterialCatalog(IUndoManager eventService, IFlushable operationStateMachine)
    {
        this.eventService = eventService;
        this.operationStateMachine = operationStateMachine;
        materials = new Dictionary<int, Material>();
        serialId = 0;
        materialDictionaryChangesObservable = materialDictionaryChanges;
        // The name, color and flag streams drop consecutive repeats, each subscriber separately.
        // The list stream forwards every snapshot.
        nameChangesObservable = nameChanges.DistinctUntilChanged();
        noDataColorChangedObservable = noDataColorChanges.DistinctUntilChanged();
        partialTPUEnabledChangesObservable = partialTPUEnabledChanges.DistinctUntilChanged();
    }

    int? IMaterialPalette.GetSelectedIndex()
    {
        return pickerMaterial;
    }

    string IMaterialPalette.GetName()
    {
        return partialTPUMaterial;
    }

    bool IMaterialPalette.IsSelected()
    {
        return partialTPUEnabled;
    }

    Color IMaterialPalette.GetColor()
    {
        return noDataColor;
    }

    IObservable<Tuple<int?, Material>> IMaterialPalette.ObserveSelection()
    {
        // A new wrapper is made on each call. Repeats are judged by Tuple equality, which compares
        // both the id and the material.
        return materialSelectionChanges.DistinctUntilChanged();
    }

    IObservable<IReadOnlyList<Tuple<int, Material>>> IMaterialPalette.ObserveMaterials2()
    {
        return materialDictionaryChangesObservable;
    }

    IObservable<string> IMaterialPalette.ObserveName()
    {
        return nameChangesObservable;
    }

    IObservable<Color> IMaterialPalette.ObserveColor()
    {
        return noDataColorChangedObservable;
    }

    IObservable<bool> IMaterialPalette.ObserveSelected()
    {
        return partialTPUEnabledChangesObservable;
    }

    IObservable<Tuple<int, Material>> IMaterialNotifier.ObserveMaterials()
    {
        return materialData;
    }

    IObservable<Color> IMaterialNotifier.ObserveColors()
    {
        return noDataColorChangedObservable;
    }

    IObservable<bool> IMaterialNotifier.ObserveVisibility()
    {
        return partialTPUEnabledChangesObservable;
    }

    void IMaterialPalette.SetName(string value)
    {
        // A null name is stored as empty, but the raw value, possibly null, is what gets
        // published.
        partialTPUMaterial = value ?? string.Empty;
        nameChanges.OnNext(value);
        operationStateMachine.Flush();
    }

    void IMaterialPalette.SetColor(Color value)
    {
        noDataColor = value;
        noDataColorChanges.OnNext(value);
        operationStateMachine.Flush();
    }

    void IMaterialPalette.SetSelected(bool value)
    {
        partialTPUEnabled = value;
        partialTPUEnabledChanges.OnNext(value);
        operationStateMachine.Flush();
    }

    void IMaterialPalette.SetIndex(int? value)
    {
        SetSelectedMaterialId(value);
    }

    int IMaterialPalette.IndexOf(Material value)
    {
        // Adds the material under a fresh id at once and records the undo closure. On a new
        // catalog, the first call returns 0 and the second returns 1.
        var mid = NextMaterialId();
        var state = CreateAddMaterialMachine(mid, value);
        eventService.Record(state);
        return mid;
    }

    void IMaterialPalette.SetMaterial(int materialId, Material value)
    {
        // Unknown ids throw before anything changes, so no undo record is made for them.
        if (!materials.ContainsKey(materialId))
        {
            throw new ArgumentException(string.Format("Invalid material id {0}", materialId));
        }
        var state = CreateSetMaterialMachine(materialId, value);
        eventService.Record(state);
    }

    /// <summary>
    /// Returns the first case-insensitive name match in dictionary enumeration order, or null when
    /// nothing matches.
    /// </summary>
    int? IMaterialPalette.FindIndex(string name)
    {
        foreach (var pair in materials)
        {
            if (pair.Value.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return pair.Key;
            }
        }
        return null;
    }

    Material IMaterialPalette.GetMaterial(int? materialId)
    {
        return GetMaterialById(materialId);
    }

    IReadOnlyList<Material> IMaterialPalette.GetMaterials()
    {
        // ToList returns a snapshot, so later catalog changes do not show in it.
        return materials.Values.ToList();
    }

    public IList<int> GetIndices()
    {
        return materials.Keys.ToList();
    }

    void IMaterialPalette.SelectIndex(int materialId)
    {
        // Unknown ids are ignored silently, with no exception.
        if (!materials.ContainsKey(materialId))
        {
            return;
        }
        // Clears the selection before removing, so the selected id never points at a missing
        // entry. Undoing the removal brings the material back but does not reselect it.
        if (materialId == pickerMaterial)
        {
            SetSelectedMaterialId(null);
        }
        var value = materials[materialId];
        var state = CreateRemoveMaterialMachine(materialId, value);
        eventService.Record(state);
    }

    /// <summary>
    /// Resets all materials, the id counter and the selection without recording undo or flushing.
    /// It also sends nothing on the per-material stream.
    /// </summary>
    void IMaterialNotifier.Refresh()
    {
        materials.Clear();
        serialId = 0;
        pickerMaterial = null;
        materialSelectionChanges.OnNext(Tuple.Create(pickerMaterial, (Material) null));
        FireListChanged();
    }

    void SetSelectedMaterialId(int? materialId)
    {
        // Null is allowed and clears the selection.
        if (materialId != null && !materials.ContainsKey(materialId.Value))
        {
            throw new ArgumentException(string.Format("Invalid material id {0}", materialId));
        }
        pickerMaterial = materialId;
        // With a null id, the published material is the default one from GetMaterialById.
        materialSelectionChanges.OnNext(Tuple.Create(pickerMaterial, GetMaterialById(materialId)));
        operationStateMachine.Flush();
    }

    Material GetMaterialById(int? materialId)
    {
        if (materialId != null && materials.ContainsKey(materialId.Value))
        {
            return materials[materialId.Value];
        }
        // A missing or null id yields a new "Undefined" material colored with the current color.
        return DefaultMaterial();
    }

    int NextMaterialId()
    {
        // Post-increment: returns the current value and then advances it.
        var token = serialId;
        serialId += 1;
        return token;
    }

    void FireListChanged()
    {
        // Copies the entries into a new list, so subscribers never see later changes to the
        // dictionary.
        var readonlyMaterialDictionary = materials
            .Select(p => Tuple.Create(p.Key, p.Value)).ToList();
        materialDictionaryChanges.OnNext(readonlyMaterialDictionary);
    }

    Material DefaultMaterial()
    {
        return new Material(StringResources.Undefined, false, 0, false, 0, noDataColor);
    }

    Func<Func<object>> CreateAddMaterialMachine(int materialId, Material material)
    {
        // Dictionary.Add throws if the id is already present.
        materials.Add(materialId, material);
        FireListChanged();
        operationStateMachine.Flush();
        // The returned closure removes this material again, and it in turn returns a closure that
        // re-adds it.
        return () => CreateRemoveMaterialMachine(materialId, material);
    }

    Func<Func<object>> CreateRemoveMaterialMachine(int materialId, Material material)
    {
        materials.Remove(materialId);
        // Sends (id, null) so per-material listeners can drop the entry.
        materialData.OnNext(Tuple.Create(materialId, (Material) null));
        FireListChanged();
        operationStateMachine.Flush();
        return () => CreateAddMaterialMachine(materialId, material);
    }

    Func<Func<object>> CreateSetMaterialMachine(int materialId, Material material)
    {
        // Keeps the previous value so the undo closure restores it. Undoing that restores the new
        // value again.
        var oldValue = materials[materialId];
        materials[materialId] = material;

        // Selection subscribers hear about the edit only when the edited id is the selected one.
        if (materialId == pickerMaterial) 
        {
            materialSelectionChanges.OnNext(Tuple.Create((int?) materialId, material));
        }
        materialData.OnNext(Tuple.Create(materialId, material));
        FireListChanged();
        operationStateMachine.Flush();
        return () => CreateSetMaterialMachine(materialId, oldValue);
    }
}

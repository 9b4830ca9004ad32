/*
 * Holds palette state: a name, a color, a selected flag and an optional selected index. Each of
 * these can be read directly, set, and watched as an observable stream. Materials are held against
 * integer indices. Callers can find an index by material or by name, fetch or replace the material
 * at an index, and select an index.
 */
using System;
using System.Collections.Generic;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using Material = DorveTo.Core.Common.Domain.Material.Material;

internal interface IMaterialPalette
{
    /// <summary>
    /// Returns a nullable index, so the palette can report that nothing is selected.
    /// </summary>
    int? GetSelectedIndex();
    string GetName();
    bool IsSelected();
    Color GetColor();
    IObservable<Tuple<int?, Material>> ObserveSelection();
    IObservable<IReadOnlyList<Tuple<int, Material>>> ObserveMaterials2();
    IObservable<string> ObserveName();
    IObservable<Color> ObserveColor();
    IObservable<bool> ObserveSelected();
    void SetName(string name);
    void SetColor(Color color);
    /// <summary>
    /// Unlike SelectIndex, SetIndex accepts null.
    /// </summary>
    void SetIndex(int? index);
    void SetSelected(bool selected);
    int IndexOf(Material material);
    void SetMaterial(int index, Material material);
    /// <summary>
    /// Returns a nullable index, while IndexOf returns a plain int.
    /// </summary>
    int? FindIndex(string name);
    Material GetMaterial(int? index);
    IReadOnlyList<Material> GetMaterials();
    IList<int> GetIndices();
    void SelectIndex(int index);
}

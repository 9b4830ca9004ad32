/// <summary>
/// Each emission carries the whole sequence of TerrainBuildMode-to-string pairs, not a single
/// changed entry.
/// </summary>
interface IEntryChangeSource {
    System.IObservable<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<App.Views.TerrainBuildMode, string>>> EntriesChanges();
}

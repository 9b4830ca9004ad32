/// <summary>
/// Three observable streams for color, opacity and index, each emitting nullable values so that an
/// absent value can be pushed.
/// </summary>
interface IPaletteObservables {
    System.IObservable<System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color>> ColorChanges();
    System.IObservable<System.Nullable<float>> OpacityChanges();
    System.IObservable<System.Nullable<byte>> IndexChanges();
}

/// <summary>
/// Asynchronously supplies a two-dimensional array of colors; the caller passes a flag named
/// refresh.
/// </summary>
interface IColorMapProvider {
    System.Threading.Tasks.Task<DorveTo.Core.Common.Toolkit.Color.Color[,]> GetColorMapAsync(bool refresh);
}

/*
 * Serializable terrain layer that holds a path geometry, a read order and an offset, and hands
 * itself to the operation's RunKddOperation.
 */
using System;
using System.Threading.Tasks;

[Serializable]
internal sealed class OffsetEntity : TerrainLayerBase
{
  public PathGraph Geometry { get; set; }
  public int ReadOrder { get; set; }
  public double Offset { get; set; }

  protected override Task ProcessAsync(ProjectOperationBase operation)
  {
    return operation.RunKddOperation(this);
  }
}

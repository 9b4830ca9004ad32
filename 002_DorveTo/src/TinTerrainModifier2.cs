/*
 * Describes a serializable terrain layer holding an indexed mesh, a read order and a modifier
 * type; when processed, it passes itself to the operation object's RunFuuOperation and returns
 * that task.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Surface;

[SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
[Serializable]
internal sealed class TinTerrainModifier2 : TerrainLayerBase
{
    #region Serialized properties
    public IndexedMesh Geometry { get; set; }
    public int ReadOrder { get; set; }
    public TinTerrainModifierType Type { get; set; }
    #endregion


    protected override Task ProcessAsync(ProjectOperationBase visitor)
    {
        return visitor.RunFuuOperation(this);
    }
}

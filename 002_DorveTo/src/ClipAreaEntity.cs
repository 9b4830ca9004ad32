/*
 * A serializable terrain layer that holds a clip polygon and a level value, and processes itself
 * by passing itself to the operation's RunMhlOperation and returning that task.
 */
using System;
using System.Threading.Tasks;

[Serializable]
internal sealed class ClipAreaEntity : TerrainLayerBase
{
    private PathGraph _clipPolygon;

    private double _level;

    public PathGraph ClipPolygon
    {
        get
        {
            return _clipPolygon;
        }
        set
        {
            _clipPolygon = value;
        }
    }

    public double Level
    {
        get
        {
            return _level;
        }
        set
        {
            _level = value;
        }
    }

    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        Task result = operation.RunMhlOperation(this);
        return result;
    }
}

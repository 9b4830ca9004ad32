/*
 * Holds three serializable settings: a double interval, a list of VertexHolder objects and a
 * Color, each behind a plain property that stores or returns the value as given. Processing is
 * handed to the operation passed in.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Color;

[Serializable]
internal sealed class ContourStyle : TerrainLayerBase
{
    private double contourInterval;
    private List<VertexHolder> contourLines;
    private Color lineColor;

    public double ContourInterval
    {
        get
        {
            return this.contourInterval;
        }
        set
        {
            this.contourInterval = value;
        }
    }

    public List<VertexHolder> ContourLines
    {
        get
        {
            return this.contourLines;
        }
        set
        {
            this.contourLines = value;
        }
    }

    public Color LineColor
    {
        get
        {
            return this.lineColor;
        }
        set
        {
            this.lineColor = value;
        }
    }

    /// <summary>
    /// No work is done here; the operation's RunFgvOperation task for this object is returned as
    /// is.
    /// </summary>
    protected override Task ProcessAsync(ProjectOperationBase operation)
    {
        return operation.RunFgvOperation(this);
    }
}

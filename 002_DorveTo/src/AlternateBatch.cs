/*
 * Wraps one height-grid batch: it keeps the sample values, vertex coordinates, byte indices and
 * four Vector34 matrices it is given. It answers IdleMessage queries (hidden state, envelope, ray
 * hits, height lookups) by passing those arrays and matrices to SurfaceIntersector. It also
 * uploads vertices and indices into two GL buffers on first request. The constructor computes the
 * envelope, the scale-times-translation transform and its float-array form once. The first call to
 * GetVertexBuffer or GetIndexBuffer creates both buffers, and Dispose deletes them only if that
 * happened. SetReady is the only public way to change the ready flag afterwards, and it publishes
 * through the observable returned by GetChanges.
 */
using System;
using System.Reactive.Subjects;

/// <summary>
/// Represents a height grid batch whose samples are uploaded to graphics buffers.
/// </summary>
internal sealed class AlternateBatch : IdleMessage, IDisposable
{
    /// <summary>
    /// Built once in the constructor from the world and normal matrices and returned unchanged by
    /// GetEnvelope.
    /// </summary>
    private readonly Envelope envelope;

    /// <summary>
    /// True once CreateBuffer has generated and filled both GL buffers; it guards the upload and
    /// decides whether Dispose deletes anything.
    /// </summary>
    private bool wasInitialized;

    /// <summary>
    /// GL buffer names from GlApi.GenBuffer: buffer receives the interleaved vertex data and
    /// bufferIndex the raw index bytes. Both are meaningful only while wasInitialized is true.
    /// </summary>
    private int buffer, bufferIndex;

    private readonly IObservable<bool> changes;
    private readonly int sampleCount;
    /// <summary>
    /// One sample per vertex; its length sets the vertex count used by CreateBuffer.
    /// </summary>
    private readonly float[] values;
    private readonly byte[] indices;
    private readonly Vector34 viewMatrix;
    /// <summary>
    /// Three floats per vertex, so it must hold at least three entries for each element of values.
    /// </summary>
    private readonly float[] coordinates;
    private readonly Vector34 projectionMatrix;
    private readonly Vector34 worldMatrix;
    private readonly Vector34 normalMatrix;
    private bool isReady;
    private readonly BrushValue transform;
    private readonly float[] inverseTransform;
    private readonly float[] outputBuffer;
    /// <summary>
    /// Backs the observable returned by GetChanges; SetReady pushes into it when the ready flag
    /// changes.
    /// </summary>
    private readonly Subject<bool> disposeSignal = new Subject<bool>();

    public AlternateBatch(int sampleCount, float[] values, byte[] indices, float[] coordinates, float[] output,
        Vector34 worldMatrix, Vector34 normalMatrix, Vector34 viewMatrix, Vector34 projectionMatrix, bool isReady)
    {
        this.sampleCount = sampleCount;
        // The arrays are kept by reference, so later changes by the caller reach the intersection
        // queries and, before the first upload, the GL data.
        this.values = values;
        this.indices = indices;
        this.coordinates = coordinates;
        this.viewMatrix = viewMatrix;
        this.projectionMatrix = projectionMatrix;
        this.worldMatrix = worldMatrix;
        this.normalMatrix = normalMatrix;
        // Each matrix contributes its components in X, Z, Y order, world matrix first, then normal
        // matrix.
        envelope = new Envelope(GetWorldMatrix().X, GetWorldMatrix().Z, GetWorldMatrix().Y,
            GetNormalMatrix().X, GetNormalMatrix().Z, GetNormalMatrix().Y);
        // The flag is set directly, so construction never pushes a change notification.
        SetReadyFlag(isReady);
        BrushValue scale = BrushValue.CreateScale(viewMatrix);
        BrushValue translation = BrushValue.CreateTranslation(projectionMatrix);
        // The transform scales by viewMatrix and translates by projectionMatrix; it is computed
        // once and also cached as a float array.
        transform = scale * translation;
        inverseTransform = Matrix4Extensions.ToFloatArray(GetTransform());
        outputBuffer = new float[16];
        // CopyTo throws if output has more than 16 elements; a shorter array fills only the
        // leading entries and leaves the rest zero.
        output.CopyTo(GetOutputBuffer(), 0);
        changes = disposeSignal;
    }

    bool IdleMessage.IsHidden()
    {
        // The batch reports itself hidden whenever the ready flag is false.
        return !GetIsReady();
    }

    Envelope IdleMessage.GetEnvelope()
    {
        return envelope;
    }

    /// <summary>
    /// Gets the change notifications.
    /// </summary>
    public IObservable<bool> GetChanges()
    {
        return changes;
    }

    /// <summary>
    /// Gets the sample count.
    /// </summary>
    public int GetSampleCount()
    {
        return sampleCount;
    }

    /// <summary>
    /// Gets the samples.
    /// </summary>
    public float[] GetValues()
    {
        return values;
    }

    /// <summary>
    /// Gets the indices.
    /// </summary>
    public byte[] GetIndices()
    {
        return indices;
    }

    public Vector34 GetViewMatrix()
    {
        return viewMatrix;
    }

    /// <summary>
    /// Gets the vertex coordinates.
    /// </summary>
    public float[] GetCoordinates()
    {
        return coordinates;
    }

    public Vector34 GetProjectionMatrix()
    {
        return projectionMatrix;
    }

    public Vector34 GetWorldMatrix()
    {
        return worldMatrix;
    }

    public Vector34 GetNormalMatrix()
    {
        return normalMatrix;
    }

    /// <summary>
    /// Gets whether we are visible.
    /// </summary>
    public bool GetIsReady()
    {
        return isReady;
    }

    private void SetReadyFlag(bool value)
    {
        isReady = value;
    }

    /// <summary>
    /// Gets the transform.
    /// </summary>
    public BrushValue GetTransform()
    {
        return transform;
    }

    /// <summary>
    /// Gets the transform as a float array.
    /// </summary>
    public float[] GetInverseTransform()
    {
        return inverseTransform;
    }

    public float[] GetOutputBuffer()
    {
        return outputBuffer;
    }

    Vector32? IdleMessage.Intersect(Measurement2 ray)
    {
        // The ray is converted to float vectors and traced against the grid; a hit is converted
        // back to double precision and a miss yields null.
        Vector34? hit = SurfaceIntersector.TraceSurfaceHit(GetWorldMatrix(), GetNormalMatrix(), GetProjectionMatrix(), GetViewMatrix(),
            GetValues(), GetSampleCount(), VectorExtensions.ToFloatVector(ray.Origin), VectorExtensions.ToFloatVector(ray.Bounds));

        if (!hit.HasValue)
        {
            return null;
        }

        return VectorExtensions.ToDoubleVector(hit.GetValueOrDefault());
    }

    double? IdleMessage.GetHeightAt(Point2D point)
    {
        // Returns null when LookupGridHeight finds no height for the point, otherwise widens the
        // float result to double.
        float? height = SurfaceIntersector.LookupGridHeight(GetProjectionMatrix(), GetViewMatrix(), GetValues(), GetSampleCount(),
            VectorExtensions.ToFloatPoint2D(point));

        if (!height.HasValue)
        {
            return null;
        }

        return (double)height.GetValueOrDefault();
    }

    /// <summary>
    /// Gets the vertex buffer, creating it on first use.
    /// </summary>
    public int GetVertexBuffer()
    {
        // Whichever buffer getter runs first creates and uploads both buffers.
        CreateBuffer();

        return buffer;
    }

    /// <summary>
    /// Gets the index buffer, creating it on first use.
    /// </summary>
    public int GetIndexBuffer()
    {
        CreateBuffer();

        return bufferIndex;
    }

    /// <summary>
    /// Sets whether we are visible.
    /// </summary>
    public void SetReady(bool isVisible)
    {
        // Only a real change notifies subscribers, and the pushed value is always true whatever
        // the new visibility, so listeners read GetIsReady to learn the state.
        if (GetIsReady() != isVisible)
        {
            SetReadyFlag(isVisible);

            disposeSignal.OnNext(true);
        }
    }

    /// <summary>
    /// Disposes of the object.
    /// </summary>
    public void Dispose()
    {
        // Disposing the subject ends change notifications. The buffers are deleted only if they
        // were created, and clearing the flag keeps a second Dispose from deleting them again.
        disposeSignal?.Dispose();

        if (wasInitialized)
        {
            GlApi.DeleteBuffer(buffer);
            GlApi.DeleteBuffer(bufferIndex);

            wasInitialized = false;
        }
    }

    private void CreateBuffer()
    {
        if (!wasInitialized)
        {
            buffer = GlApi.GenBuffer();
            bufferIndex = GlApi.GenBuffer();

            int verticeCount = GetValues().Length;
            // Each vertex gets four floats, its three coordinates followed by its sample; two
            // samples give [x0,y0,z0,v0,x1,y1,z1,v1], eight floats in all.
            float[] positions4 = new float[verticeCount * 4];

            for (int i = 0; i < verticeCount; i++)
            {
                int a3 = (i * 3), a4 = (i * 4);

                positions4[a4 + 0] = GetCoordinates()[a3];
                positions4[a4 + 1] = GetCoordinates()[a3 + 1];
                positions4[a4 + 2] = GetCoordinates()[a3 + 2];
                positions4[a4 + 3] = GetValues()[i];
            }

            GlApi.BindBuffer(BufferTarget.ArrayBuffer, buffer);
            // The size argument is in bytes, hence the element count times sizeof(float).
            GlApi.BufferData<float>(BufferTarget.ArrayBuffer, positions4.Length * sizeof(float), positions4, BufferUsage.StaticDraw);

            GlApi.BindBuffer(BufferTarget.ArrayBuffer, bufferIndex);
            // Indices are uploaded one byte each, so the byte count equals the array length.
            GlApi.BufferData<byte>(BufferTarget.ArrayBuffer, GetIndices().Length, GetIndices(), BufferUsage.StaticDraw);

            wasInitialized = true;
        }
    }
}

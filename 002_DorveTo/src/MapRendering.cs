/*
 * Provides a scheduler that runs tasks one at a time on a single background thread. It also
 * provides a session holder that bundles a connection, a session id, a state store and a
 * cancellation token, a mutable pair holder, and a batch that keeps survey calculations and lazily
 * uploads their data to GPU texture arrays and an instance buffer. Callers create the scheduler,
 * call StartWorker, then submit work through StartTask or StartTaskWithResult; StopAcceptingTasks
 * or cancelling the token ends the worker loop. The batch records changes with two dirty flags and
 * rebuilds GPU data only when one of its count or handle getters is read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A Task scheduler based on <see cref="BlockingCollection{T}"/> that executes its work items on a single dedicated background thread.
/// </summary>
internal sealed class DedicatedThreadScheduler : TaskScheduler
{
    /// <summary>
    /// Set only on the worker thread while RunWorker runs; being thread-static, every other thread
    /// sees false, which is what TryExecuteTaskInline relies on.
    /// </summary>
    [ThreadStatic]
    private static bool _isWorkerThread;

    private readonly string _threadName;
    private readonly CancellationToken _cancellationToken;
    /// <summary>
    /// Shared between submitting threads and the worker; the default BlockingCollection backing is
    /// a ConcurrentQueue, so tasks run in the order they were queued.
    /// </summary>
    private readonly BlockingCollection<Task> _tasks;

    /// <summary>
    /// Constructs a new <see cref="DedicatedThreadScheduler"/> instance.
    /// </summary>
    /// <param name="threadName">The optional name of the thread executing the work items.</param>
    /// <param name="cancellationToken">A cancellation token used to cancel the scheduling of new work items.</param>
    public DedicatedThreadScheduler(string threadName, CancellationToken cancellationToken)
    {
        _threadName = threadName;
        _cancellationToken = cancellationToken;
        _tasks = new BlockingCollection<Task>();
    }

    /// <summary>
    /// Queued tasks wait in the collection until this is called; call it once, since each call
    /// starts another consumer of the same queue. The thread is a background thread and does not
    /// keep the process alive.
    /// </summary>
    public void StartWorker()
    {
        Thread thread = new Thread(RunWorker)
        {
            Name = _threadName,
            IsBackground = true
        };
        thread.Start();
    }

    public Task<T> StartTaskWithResult<T>(Func<T> function)
    {
        // Passing this scheduler routes the task into QueueTask; with CancellationToken.None the
        // task itself carries no cancellation, only the queueing token applies.
        Task<T> task = Task.Factory.StartNew(function, CancellationToken.None, TaskCreationOptions.None, this);
        return task;
    }

    public Task StartTask(Action action)
    {
        Task task = Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, this);
        return task;
    }

    /// <summary>
    /// The worker drains tasks already queued, then its loop ends and the thread exits.
    /// </summary>
    public void StopAcceptingTasks()
    {
        _tasks.CompleteAdding();
    }

    protected override IEnumerable<Task> GetScheduledTasks() => null;

    /// <summary>
    /// Once the constructor's token is cancelled, Add throws OperationCanceledException and the
    /// task is dropped without ever running.
    /// </summary>
    protected override void QueueTask(Task task)
    {
        try
        {
            _tasks.Add(task, _cancellationToken);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Inline execution happens only for a task not yet queued and only when the caller is the
    /// worker thread, for example a worker task waiting on a new task; calls from other threads
    /// return false, so work stays on the one thread.
    /// </summary>
    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
        if (taskWasPreviouslyQueued) return false;
        return _isWorkerThread && TryExecuteTask(task);
    }

    private void RunWorker()
    {
        _isWorkerThread = true;
        try
        {
            // Blocks until a task arrives; ends once CompleteAdding was called and the queue is
            // empty, or throws OperationCanceledException on cancellation, leaving remaining tasks
            // unrun.
            foreach (Task task in _tasks.GetConsumingEnumerable(_cancellationToken)) TryExecuteTask(task);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            _isWorkerThread = false;
        }
    }
}

/// <summary>
/// Holds per-session state: the connection, its id, a state store created from the connection's
/// config service, a settable observer and a cancellation token; only the observer can change after
/// construction.
/// </summary>
internal sealed class RenderSession
{
    private readonly Guid _sessionId;

    private readonly ILogger2 _stateStore;

    private readonly ClientOptions _connection;

    private ClientConstants _observer;

    private readonly CancellationToken _cancellationToken;

    /// <exception cref="ArgumentNullException"></exception>
    public RenderSession(ClientOptions connection, Guid sessionId, CancellationToken cancellationToken = default(CancellationToken))
    {
        // Assigned first because the next line reads it through GetConnection.
        _connection = connection ?? throw new ArgumentNullException(StringResolver.ResolveString(-1973387783));
        _stateStore = SessionFactory.Create(sessionId, GetConnection().GetConfigService(), false);
        _sessionId = sessionId;
        _cancellationToken = cancellationToken;
    }

    public Guid GetSessionId() => _sessionId;

    public ILogger2 GetStateStore() => _stateStore;

    public ClientOptions GetConnection() => _connection;

    public ClientConstants GetObserver() => _observer;

    public void SetObserver(ClientConstants value) { _observer = value; }

    public CancellationToken GetCancellationToken() => _cancellationToken;

    /// <summary>
    /// Each call returns a new scope built from the connection's messaging and import services.
    /// </summary>
    public DisposableScope CreateRequest(IScopeTarget target)
    {
        return new DisposableScope(GetConnection().GetMessagingService(), GetConnection().GetImportService(), target);
    }
}

/// <summary>
/// Mutable holder of one plotted item and one child item; the constructor goes through the setters
/// and nothing rejects null.
/// </summary>
internal sealed class ValuePair
{
    private IPlottedItem _primaryValue;

    private ChildItem _secondaryValue;

    public ValuePair(IPlottedItem primaryValue, ChildItem secondaryValue)
    {
        SetPrimaryValue(primaryValue);
        SetSecondaryValue(secondaryValue);
    }

    public IPlottedItem GetPrimaryValue() => _primaryValue;

    public void SetPrimaryValue(IPlottedItem value) { _primaryValue = value; }

    public ChildItem GetSecondaryValue() => _secondaryValue;

    public void SetSecondaryValue(ChildItem value) { _secondaryValue = value; }
}

/// <summary>
/// Mirrors a set of calculations into three 2D texture arrays, one layer per calculation, and an
/// instance buffer of per-calculation records. Mutations only set dirty flags; the GL work runs
/// inside UpdateBuffers, which every count or handle getter calls first.
/// </summary>
internal sealed class VertexBatch : IItemCollection2, IDisposable
{
    /// <summary>
    /// Maps each calculation to its texture layer; -1 until the next texture upload assigns layers
    /// in dictionary order.
    /// </summary>
    private readonly Dictionary<SurveyCalculation, int> _calculations;
    private readonly int _insertIndex;
    /// <summary>
    /// GL handles, valid only while _resourcesCreated is true.
    /// </summary>
    private           int _valuesTexture;
    private           int _labelsTexture;
    private           int _weightsTexture;
    private           int _instanceBuffer;

    /// <summary>
    /// _texturesDirty forces re-upload of every layer plus the instance data; _buffersDirty alone
    /// rebuilds only the instance buffer.
    /// </summary>
    private bool _buffersDirty, _texturesDirty;

    private int _activeCount;

    private bool _resourcesCreated;

    /// <summary>
    /// Used as both width and height of each texture layer.
    /// </summary>
    private readonly int _version;

    public VertexBatch(int version, int insertIndex)
    {
        _calculations = new Dictionary<SurveyCalculation, int>();
        _buffersDirty = true;
        _texturesDirty = true;
        _activeCount = 0;

        _version = version;
        _insertIndex = insertIndex;
        _resourcesCreated = false;
    }

    int IItemCollection2.GetInsertIndex() => _insertIndex;
    bool IItemCollection2.IsEmpty() => _texturesDirty;

    public int Count => _calculations.Count;

    [System.Runtime.CompilerServices.SpecialName]
    public int Version()
    {
        return _version;
    }

    void IItemCollection2.Add(SurveyCalculation calculation)
    {
        // Dictionary.Add throws ArgumentException for a calculation already present. Later state
        // changes of the calculation only mark instance data dirty, so its texture content is not
        // re-read then.
        _calculations.Add(calculation, -1);
        calculation.GetStateChanges().Subscribe(_ => MarkBuffersDirty());
        MarkAllDirty();
    }

    void IItemCollection2.Remove(SurveyCalculation calculation)
    {
        // Textures are marked dirty because layers are renumbered on the next upload.
        _calculations.Remove(calculation);
        MarkAllDirty();
    }

    SurveyCalculation IItemCollection2.TakeItem()
    {
        // First() throws InvalidOperationException when the batch is empty.
        var next = _calculations.First().Key;
        _calculations.Remove(next);
        MarkAllDirty();
        return next;
    }

    int IItemCollection2.Generation()
    {
        // Brings GPU data up to date before returning; the result is the number of records in the
        // instance buffer.
        UpdateBuffers();
        return _activeCount;
    }

    int IItemCollection2.Offset()
    {
        UpdateBuffers();
        return _valuesTexture;
    }

    int IItemCollection2.Position()
    {
        UpdateBuffers();
        return _labelsTexture;
    }

    int IItemCollection2.Index()
    {
        UpdateBuffers();
        return _weightsTexture;
    }

    int IItemCollection2.Mark()
    {
        UpdateBuffers();
        return _instanceBuffer;
    }

    void IItemCollection2.Sort(IRenderSettings2 settings)
    {
        // Boxes that IsWithinBounds accepts get active = false, and UpdateBuffers uploads only
        // calculations whose IsActive is false. No dirty flag is set here.
        TetraFacets frustum = settings.GetDefaultPen();
        foreach (var calculation in _calculations.Keys)
        {
            var p0 = VectorExtensions.ToSingleVector(calculation.GetOrigin());
            var p1 = VectorExtensions.ToSingleVector(calculation.GetExtent());
            var bounds = new Envelope(p0.X, p0.Y, p0.Z, p1.X, p1.Y, p1.Z);
            var active = !GeometryExtensions2.IsWithinBounds(frustum, bounds);
            calculation.SetActive(active);
        }
    }

    void IDisposable.Dispose()
    {
        // The flag makes repeated disposal a no-op.
        if (_resourcesCreated)
        {
            GlApi.DeleteTexture(_valuesTexture);
            GlApi.DeleteTexture(_labelsTexture);
            GlApi.DeleteTexture(_weightsTexture);
            GlApi.DeleteBuffer(_instanceBuffer);
            _resourcesCreated = false;
        }
    }

    /// <summary>
    /// Uploads the current calculations to the GPU
    /// </summary>
    private void UpdateBuffers()
    {
        // Nothing changed since the last upload, so existing handles and counts stay valid.
        if (!_buffersDirty && !_texturesDirty) return;

        if (_calculations.Count > 0)
        {
            // Handles are generated once and reused until the batch empties or is disposed.
            if (!_resourcesCreated)
            {
                _valuesTexture = GlApi.GenTexture();
                _labelsTexture = GlApi.GenTexture();
                _weightsTexture = GlApi.GenTexture();
                _instanceBuffer = GlApi.GenBuffer();
                _resourcesCreated = true;
            }

            // Only calculations with IsActive false enter the instance buffer, but every
            // calculation still gets a texture layer below.
            IList<SurveyCalculation> visible = new List<SurveyCalculation>();
            foreach (var calculation in _calculations.Keys)
            {
                if (calculation.IsActive()) continue;
                visible.Add(calculation);
            }

            _activeCount = visible.Count;
            // With none visible nothing is uploaded and _texturesDirty stays set, so textures are
            // rebuilt on the next call that has visible calculations.
            if (_activeCount > 0)
            {
                if (_texturesDirty)
                {
                    var layerCount = _calculations.Count;
                    // Texels per layer; e.g. version 64 gives 4096, so with 3 calculations values
                    // holds 12288 floats, weights 36864 floats (three per texel) and labels 36864
                    // bytes (RGB).
                    var layerSize = (long)Version() * Version();
                    var labelsLayerSize = layerSize * 3;
                    var weightsLayerSize = layerSize * 3;
                    var valuesLayerSize = layerSize;

                    var values = new float[layerCount * valuesLayerSize];
                    var weights = new float[layerCount * weightsLayerSize];
                    var labels = new byte[layerCount * labelsLayerSize];

                    int layer = 0;
                    // ToList copies the keys before the loop writes layer indices back into the
                    // same dictionary.
                    foreach (var calculation in _calculations.Keys.ToList())
                    {
                        calculation.GetValues().CopyTo(values, layer * valuesLayerSize);
                        calculation.GetWeights().CopyTo(weights, layer * weightsLayerSize);
                        calculation.GetLabels().CopyTo(labels, layer * labelsLayerSize);
                        _calculations[calculation] = layer;

                        layer++;
                    }

                    // Values passed for the magnification and minification filters and the S and T
                    // wraps of each array below.
                    int nearest = 9728;
                    int clampToEdge = 33071;

                    GlApi.BindTexture(TextureTarget.Texture2DArray, _valuesTexture);
                    GlApi.TexImage3D<float>(TextureTarget.Texture2DArray, 0, InternalFormat.R32f, Version(), Version(), layerCount, 0, PixelFormat2.Red, PixelType.Float, values);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMagFilter, ref nearest);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMinFilter, ref nearest);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapS, ref clampToEdge);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapT, ref clampToEdge);

                    GlApi.BindTexture(TextureTarget.Texture2DArray, _labelsTexture);
                    GlApi.TexImage3D<byte>(TextureTarget.Texture2DArray, 0, InternalFormat.Rgb, Version(), Version(), layerCount, 0, PixelFormat2.Rgb, PixelType.UnsignedByte, labels);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMagFilter, ref nearest);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMinFilter, ref nearest);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapS, ref clampToEdge);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapT, ref clampToEdge);

                    GlApi.BindTexture(TextureTarget.Texture2DArray, _weightsTexture);
                    GlApi.TexImage3D<float>(TextureTarget.Texture2DArray, 0, InternalFormat.Rgb32f, Version(), Version(), layerCount, 0, PixelFormat2.Rgb, PixelType.Float, weights);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMagFilter, ref nearest);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMinFilter, ref nearest);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapS, ref clampToEdge);
                    GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapT, ref clampToEdge);

                    _texturesDirty = false;
                }

                {
                    // Each visible calculation gets a 29-float record: its buffer copied from the
                    // start, then position 28 set to its layer, which the texture block above has
                    // just reassigned whenever textures were dirty.
                    const int stride = 29;
                    var instanceData = new float[_activeCount * stride];

                    for (var i = 0; i < _activeCount; i++)
                    {
                        var calculation = visible[i];

                        var offset = i * stride;

                        calculation.GetBuffer().CopyTo(instanceData, offset);

                        instanceData[offset + 28] = _calculations[calculation];
                    }

                    GlApi.BindBuffer(BufferTarget.ArrayBuffer, _instanceBuffer);
                    // Size is in bytes, four per float; e.g. 2 visible calculations give 58
                    // floats, 232 bytes.
                    GlApi.BufferData<float>(BufferTarget.ArrayBuffer, instanceData.Length * 4, instanceData, BufferUsage.StaticDraw);
                }
            }
        }
        else
        {
            // With no calculations left, GPU objects are released and recreated on the next
            // non-empty upload.
            if (_resourcesCreated)
            {
                GlApi.DeleteTexture(_valuesTexture);
                GlApi.DeleteTexture(_labelsTexture);
                GlApi.DeleteTexture(_weightsTexture);
                GlApi.DeleteBuffer(_instanceBuffer);
                _resourcesCreated = false;
            }

            _activeCount = 0;
        }

        // Cleared on every path reaching here, while _texturesDirty is cleared only after a
        // texture upload.
        _buffersDirty = false;
    }

    private void MarkBuffersDirty()
    {
        _buffersDirty = true;
    }

    private void MarkAllDirty()
    {
        _texturesDirty = true;
        _buffersDirty = true;
    }
}

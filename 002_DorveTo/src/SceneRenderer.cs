/*
 * Draws one frame each time ReceiveTriple is called with a target framebuffer, a layer framebuffer
 * and a 2D array texture. The first call sets fixed GL state. Every call then resets per-frame
 * state on the collaborators, takes one settings snapshot, renders one texture layer per segment
 * derived from the camera, builds mipmaps for that texture and draws the scene into the target
 * framebuffer, with the layer texture passed to renderer.SetViewport. Each phase runs inside a
 * tracer scope, and which scene passes run with blending disabled depends on renderer.IsReady and
 * on whether the snapshot is a PositionOverlay.
 */
using System.Collections.Generic;

/// <summary>
/// Renders the scene layers into a layered texture and then draws the scene itself.
/// </summary>
internal sealed class SceneRenderer : ITripleIntSink
{
    private readonly IScopeTracer tracer;
    private readonly IRenderSettings renderSettings;
    private readonly ISnapshotSource snapshotSource;
    private readonly IControlBindings controlBindings;
    private readonly IListenerRegistry listenerRegistry;
    private readonly IEventSubscriber2 eventSubscriber;
    private readonly IHandlerCommands handlerCommands;
    private readonly IDragHandler dragHandler;
    private readonly IItemDispatcher itemDispatcher;
    private readonly IRefreshable5 refreshable;
    private readonly IWorkQueue workQueue;
    private readonly JbcHandlerType jbcHandler;
    private readonly IRenderer renderer;
    private readonly EtdHandlerType etdHandler;
    /// <summary>
    /// False until the first frame has configured GL state; nothing here resets it, so the setup
    /// block runs once per instance.
    /// </summary>
    private bool initialized;

    public SceneRenderer(IScopeTracer tracer,
                         IRenderSettings renderSettings,
                         ISnapshotSource snapshotSource,
                         IControlBindings controlBindings,
                         IListenerRegistry listenerRegistry,
                         IEventSubscriber2 eventSubscriber,
                         IHandlerCommands handlerCommands,
                         IDragHandler dragHandler,
                         IItemDispatcher itemDispatcher,
                         IRefreshable5 refreshable,
                         IWorkQueue workQueue,
                         JbcHandlerType jbcHandler,
                         IRenderer renderer,
                         EtdHandlerType etdHandler)
    {
        this.tracer = tracer;
        this.renderSettings = renderSettings;
        this.snapshotSource = snapshotSource;
        this.controlBindings = controlBindings;
        this.listenerRegistry = listenerRegistry;
        this.eventSubscriber = eventSubscriber;
        this.handlerCommands = handlerCommands;
        this.dragHandler = dragHandler;
        this.itemDispatcher = itemDispatcher;
        this.refreshable = refreshable;
        this.workQueue = workQueue;
        this.jbcHandler = jbcHandler;
        this.renderer = renderer;
        this.etdHandler = etdHandler;
        initialized = false;
    }

    /// <summary>
    /// Renders one frame.
    /// </summary>
    /// <param name="framebuffer">target framebuffer of the scene</param>
    /// <param name="layerFramebuffer">framebuffer used for the layers</param>
    /// <param name="layerTexture">layered texture receiving the layers</param>
    void ITripleIntSink.ReceiveTriple(int framebuffer, int layerFramebuffer, int layerTexture)
    {
        if (!initialized)
        {
            // One-time state: shader-controlled point size, a depth test that keeps nearer
            // fragments, standard alpha blending, back-face culling and a fully transparent clear
            // colour, so cleared layers have alpha 0.
            GlApi.Enable(EnableCap.ProgramPointSize);
            GlApi.Enable(EnableCap.DepthTest);
            GlApi.DepthFunc(DepthFunction.Less);
            GlApi.Enable(EnableCap.Blend);
            GlApi.BlendEquation(BlendEquationMode.FuncAdd);
            GlApi.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactor.OneMinusSrcAlpha);
            GlApi.Enable(EnableCap.CullFace);
            GlApi.CullFace(CullFaceMode.Back);
            GlApi.ClearColor(0f, 0f, 0f, 0f);
            // A vertex array object is generated and bound once, and this class never unbinds it,
            // so later draws use it.
            GlApi.BindVertexArray(GlApi.GenVertexArray());
            initialized = true;
        }

        // Clears the per-frame state of the collaborators before any drawing in this frame.
        controlBindings.Reset();
        listenerRegistry.Deactivate();
        eventSubscriber.RaiseThirdEvent();
        handlerCommands.Cancel();
        etdHandler.Reset();
        renderer.Present();
        workQueue.Clear();
        jbcHandler.Reset();

        // One snapshot feeds the settings, layers and scene phases, so all three see the same
        // camera and settings.
        IRenderSettings2 snapshot = snapshotSource.GetSnapshot();
        using (tracer.BeginScope(StringResolver.ResolveString(-1973133250)))
        {
            renderSettings.Apply(snapshot);
        }
        using (tracer.BeginScope(StringResolver.ResolveString(-1973132834)))
        {
            // Layers come before the scene because the scene pass hands layerTexture to
            // renderer.SetViewport.
            RenderLayers(snapshot, layerFramebuffer, layerTexture);
        }
        using (tracer.BeginScope(StringResolver.ResolveString(-1973132811)))
        {
            RenderScene(snapshot, framebuffer, layerTexture);
        }
    }

    /// <summary>
    /// Binds the layer framebuffer, then for each segment index calls DrawSegment, attaches that
    /// layer of the array texture as colour attachment 0, clears its colour and depth, and resets
    /// the listener registry, the jbcHandler results and the handler commands.
    /// </summary>
    private void RenderLayers(IRenderSettings2 snapshot, int framebuffer, int texture)
    {
        GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);
        var (segments, direction, origin, scale) = BuildSegments((CameraBase)snapshot);
        for (int layer = 0; layer < segments.Count; layer++)
        {
            renderSettings.DrawSegment(segments, direction, origin, scale, layer);
            GlApi.FramebufferTextureLayer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, texture, 0, layer);
            GlApi.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            listenerRegistry.Clear();
            jbcHandler.ClearResults();
            handlerCommands.Reset();
        }
        // Reattaching layer 0 leaves the framebuffer pointing at the first layer instead of the
        // last one used in the loop.
        GlApi.FramebufferTextureLayer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, texture, 0, 0);
        GlApi.BindTexture(TextureTarget.Texture2DArray, texture);
        // Mip levels are generated for every layer of the array texture from its base level.
        GlApi.GenerateMipmap(GlTextureTarget.Texture2DArray);
        // The error check runs once after the whole layer pass, not once per layer.
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973132920));
    }

    /// <summary>
    /// An orthographic camera yields exactly one segment spanning 0 to 1, with its view height as
    /// the scale. Any other camera is passed to BoundsFactory.Build, which returns the same
    /// four-part tuple.
    /// </summary>
    private (List<RenderSegment>, Point22, Point22, float) BuildSegments(CameraBase camera)
    {
        var orthoCamera = camera as OrthoCamera;
        if (orthoCamera != null)
        {
            Point22 position = orthoCamera.GetPosition().ToPoint();
            float height = orthoCamera.ViewHeight();
            var segment = new RenderSegment(orthoCamera.GetForeground(), orthoCamera.GetBackground(), orthoCamera.AspectRatio(), height, position, 0f, 1f);
            var segments = new List<RenderSegment> { segment };
            Point22 direction = orthoCamera.GetAccentColor().ToPoint();
            // The origin lies half the view height back from the position along direction. For
            // example, position (4,10), direction (0,1) and height 6 give (4,7).
            Point22 origin = position - direction * (height / 2f);
            return (segments, direction, origin, height);
        }
        return BoundsFactory.Build(camera.GetForeground(), camera.GetBackground(), camera.GetPosition());
    }

    private void RenderScene(IRenderSettings2 snapshot, int framebuffer, int texture)
    {
        GlApi.BindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);
        // An overlay snapshot keeps the existing colour contents and clears only depth. Otherwise
        // colour and depth are cleared, and depth is then cleared again by the unconditional
        // clear.
        bool isOverlay = snapshot is PositionOverlay;
        using (tracer.BeginScope(StringResolver.ResolveString(-1973132880)))
        {
            if (!isOverlay)
            {
                GlApi.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            }
            GlApi.Clear(ClearBufferMask.DepthBufferBit);
        }

        // Scope names are resolved once per call and reused by both branches.
        string refreshScope = StringResolver.ResolveString(-1973132984);
        string viewportScope = StringResolver.ResolveString(-1973132960);
        string startScope = StringResolver.ResolveString(-1973132936);
        string overlayScope = StringResolver.ResolveString(-1973133028);
        string eventScope = StringResolver.ResolveString(-1973133005);
        string dragScope = StringResolver.ResolveString(-1973132596);
        string undoScope = StringResolver.ResolveString(-1973132583);
        string queueScope = StringResolver.ResolveString(-1973132545);

        // Both branches run the same passes and differ in where SetViewport runs and in its blend
        // state. When the renderer is ready, SetViewport runs late with blending on, and only the
        // overlay refresh runs with blending off.
        if (renderer.IsReady())
        {
            if (isOverlay)
            {
                GlApi.Disable(EnableCap.Blend);
                using (tracer.BeginScope(refreshScope))
                {
                    refreshable.Refresh();
                }
            }
            // Blending is enabled here even when it was never disabled, so all later passes in
            // this branch blend.
            GlApi.Enable(EnableCap.Blend);
            using (tracer.BeginScope(eventScope))
            {
                eventSubscriber.RaiseFirstEvent();
            }
            using (tracer.BeginScope(startScope))
            {
                controlBindings.Start();
            }
            using (tracer.BeginScope(dragScope))
            {
                dragHandler.EndDrag();
            }
            using (tracer.BeginScope(queueScope))
            {
                workQueue.Start();
            }
            using (tracer.BeginScope(overlayScope))
            {
                etdHandler.ClearOverlays();
            }
            using (tracer.BeginScope(viewportScope))
            {
                renderer.SetViewport(framebuffer, texture);
            }
            using (tracer.BeginScope(undoScope))
            {
                itemDispatcher.Undo();
            }
        }
        else
        {
            // When the renderer is not ready, blending is off for the optional overlay refresh and
            // for SetViewport, which here runs before the event, control, drag, queue, overlay and
            // undo passes.
            GlApi.Disable(EnableCap.Blend);
            if (isOverlay)
            {
                using (tracer.BeginScope(refreshScope))
                {
                    refreshable.Refresh();
                }
            }
            using (tracer.BeginScope(viewportScope))
            {
                renderer.SetViewport(framebuffer, texture);
            }
            // Blending is re-enabled before the remaining passes, matching the state the ready
            // branch uses for them.
            GlApi.Enable(EnableCap.Blend);
            using (tracer.BeginScope(eventScope))
            {
                eventSubscriber.RaiseFirstEvent();
            }
            using (tracer.BeginScope(startScope))
            {
                controlBindings.Start();
            }
            using (tracer.BeginScope(dragScope))
            {
                dragHandler.EndDrag();
            }
            using (tracer.BeginScope(queueScope))
            {
                workQueue.Start();
            }
            using (tracer.BeginScope(overlayScope))
            {
                etdHandler.ClearOverlays();
            }
            using (tracer.BeginScope(undoScope))
            {
                itemDispatcher.Undo();
            }
        }
    }
}

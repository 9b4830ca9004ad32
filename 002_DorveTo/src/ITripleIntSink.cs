/// <summary>
/// Takes one frame's three GL object names: the scene's framebuffer, the layers' framebuffer and
/// the layered texture that receives the layers.
/// </summary>
internal interface ITripleIntSink
{
    void ReceiveTriple(int framebuffer, int layerFramebuffer, int layerTexture);
}

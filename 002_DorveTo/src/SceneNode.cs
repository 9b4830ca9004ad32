/// <summary>
/// Holds one node's paint sources, opacity, transform, clip, integer offset and size, plus mutable
/// references to other nodes named parent, first and last child, previous and next sibling, and
/// left and right child.
/// </summary>
internal sealed class SceneNode
{
    internal PaintSource Fill;
    internal PaintSource Stroke;
    internal PaintSource Outline;
    internal PaintSource Shadow;
    internal double Opacity;
    internal TransformInfo Transform;
    internal ClipInfo Clip;
    internal int OffsetX;
    internal int OffsetY;
    internal int Width;
    internal int Height;
    internal SceneNode Parent;
    internal SceneNode FirstChild;
    internal SceneNode LastChild;
    internal SceneNode PreviousSibling;
    internal SceneNode NextSibling;
    internal SceneNode LeftChild;
    internal SceneNode RightChild;
}

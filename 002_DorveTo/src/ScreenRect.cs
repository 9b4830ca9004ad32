using System.Drawing;

/// <summary>
/// Constraint parameters
/// </summary>
internal struct ScreenRect
{
    /// <summary>
    /// Edges in pixels; Right and Bottom are exclusive, as in Rectangle, so Width is Right-Left.
    /// </summary>
    internal int Left;      //左侧约束值
    internal int Right;     //右侧约束值
    internal int Top;       //上侧约束值
    internal int Bottom;    //下侧约束值

    /// <summary>
    /// 返回视口的宽度
    /// </summary>
    /// <returns></returns>
    internal int Width()
    {
        // It is negative when Right is less than Left; nothing here normalises the edges.
        return Right - Left;
    }

    /// <summary>
    /// 返回视口的高度
    /// </summary>
    /// <returns></returns>
    internal int Height()
    {
        return Bottom - Top;
    }
    /// <summary>
    /// 为了调试方便而重载的ToString函数
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return string.Format("Left {0}, Right {1}, Top {2}, Bottom {3}", Left, Right, Top, Bottom);
    }
    internal Rectangle ToRectangle()
    {
        // FromLTRB turns the edges back into a width and height, for example edges 10,20,110,70
        // give a 100×50 rectangle at (10,20).
        return Rectangle.FromLTRB(Left, Top, Right, Bottom);
    }

    /// 用一个Rectangle刷新约束参数的值
    internal static ScreenRect FromRectangle(Rectangle rect)
    {
        ScreenRect vw = new ScreenRect();
        vw.Left = rect.Left;
        vw.Right = rect.Right;
        vw.Top = rect.Top;
        vw.Bottom = rect.Bottom;

        return vw;
    }

    /// <summary>
    /// 用一个Size刷新约束参数的值，视口原点为（0，0），大小为（Size.Width，Size.Height）
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    internal static ScreenRect FromSize(Size size)
    {
        ScreenRect vw = new ScreenRect();
        vw.Left = 0;
        vw.Right = size.Width;
        vw.Top = 0;
        vw.Bottom = size.Height;

        return vw;
    }

}

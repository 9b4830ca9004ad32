/*
 * Window geometry with System.Drawing types: a private origin point, then public size, position,
 * padding and margin.
 */
using System.Drawing;

internal struct WindowPlacement
{
    private Point origin;
    public Size size;
    public Point position;
    public Size padding;
    public Size margin;
}

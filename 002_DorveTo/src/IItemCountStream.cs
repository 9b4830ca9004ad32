/*
 * Single observable stream of pairs made of a Rectangle2 and an int.
 */
using System;

internal interface IItemCountStream
{
    IObservable<Tuple<Rectangle2, int>> ItemChanges();
}

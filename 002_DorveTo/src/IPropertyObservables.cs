/*
 * Observable property state made of fourteen boolean flag streams and three selection streams.
 * Each selection stream emits a tuple that pairs a nullable value with a bool.
 */
using System;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

interface IPropertyObservables
{
    IObservable<bool> ObserveFlag01();

    IObservable<bool> ObserveFlag02();

    IObservable<bool> ObserveFlag03();

    IObservable<bool> ObserveFlag04();

    IObservable<bool> ObserveFlag05();

    IObservable<bool> ObserveFlag06();

    IObservable<bool> ObserveFlag07();

    IObservable<bool> ObserveFlag08();

    IObservable<bool> ObserveFlag09();

    IObservable<bool> ObserveFlag10();

    IObservable<bool> ObserveFlag11();

    IObservable<bool> ObserveFlag12();

    IObservable<bool> ObserveFlag13();

    IObservable<bool> ObserveFlag14();

    /// <summary>
    /// Item1 may be null while Item2 is a separate bool; the three selection streams all share this
    /// shape.
    /// </summary>
    IObservable<Tuple<Color?, bool>> ObserveColorSelection();

    IObservable<Tuple<TextSize?, bool>> ObserveTextSizeSelection();

    IObservable<Tuple<double?, bool>> ObserveValueSelection();
}

/*
 * The selected point is an observable nullable Vector32; selecting and clearing both run
 * asynchronously.
 */
using System;
using System.Threading.Tasks;

interface IPointSelector
{
    IObservable<Vector32?> ObserveSelectedPoint();

    Task SelectPointAsync(Vector32 point);

    Task ClearSelectionAsync();
}

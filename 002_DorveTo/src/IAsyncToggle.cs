/*
 * Asynchronously switches the implementing object on or off from one boolean.
 */
using System.Threading.Tasks;

internal interface IAsyncToggle
{
    Task SetEnabledAsync(bool enabled);
}

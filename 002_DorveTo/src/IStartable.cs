/*
 * Declares one asynchronous Initialize call that returns a Task.
 */
using System.Threading.Tasks;

internal interface IStartable
{
    Task Initialize();
}

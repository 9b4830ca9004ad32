/*
 * Asynchronously checks whether an InputMode may be entered and answers with a Task of bool.
 */
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;

interface IInputModeGuard
{
    Task<bool> CanEnterMode(InputMode mode);
}

/*
 * Import preprocess states from Settings (0) to Error (4); Error here is a state member, not an
 * exception.
 */
namespace DorveTo.Core.Common.Domain.ImportPreprocess
{
    enum ImportPreprocessState
    {
        Settings,
        Waiting,
        Busy,
        Finished,
        Error,
    }
}

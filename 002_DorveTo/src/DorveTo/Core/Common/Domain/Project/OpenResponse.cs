using System;
using DorveTo.Core.Common.Toolkit.Validation;

namespace DorveTo.Core.Common.Domain.Project
{
    /// <summary>
    /// The result of opening a project: the warnings and errors met on the way. The open succeeded
    /// when there is no error.
    /// </summary>
    [Serializable]
    internal sealed class OpenResponse : ValidatedResponse
    {
        public bool IsSuccess => !HasErrors();
    }
}

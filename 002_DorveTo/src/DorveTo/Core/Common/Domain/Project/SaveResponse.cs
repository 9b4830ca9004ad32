using System;
using DorveTo.Core.Common.Toolkit.Validation;

namespace DorveTo.Core.Common.Domain.Project
{
    /// <summary>
    /// The result of saving a project: the warnings and errors met on the way.
    /// </summary>
    [Serializable]
    internal sealed class SaveResponse : ValidatedResponse
    {
    }
}

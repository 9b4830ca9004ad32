using System;
using System.Collections.Generic;

namespace DorveTo.Core.Common.Toolkit.Ipc
{
    /// <summary>
    /// Class representing the result of the invocation of a method on another process using IpcCommunicationProvider.
    /// </summary>
    [Serializable]
    internal class IpcResult
    {
        /// <summary>
        /// Gets or sets the return values.
        /// </summary>
        /// <value>
        /// The return values.
        /// </value>
        public Dictionary<string, string> ReturnValues { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }
    }
}

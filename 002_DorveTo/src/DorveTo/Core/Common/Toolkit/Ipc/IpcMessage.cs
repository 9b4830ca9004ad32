using System;
using System.Collections.Generic;

namespace DorveTo.Core.Common.Toolkit.Ipc
{
    /// <summary>
    /// Class representing a message which can be sent to another process using IpcCommunicationProvider
    /// </summary>
    [Serializable]
    internal class IpcMessage
    {
        /// <summary>
        /// Gets or sets the name of the sender application.
        /// </summary>
        /// <value>
        /// The name of the sender application.
        /// </value>
        public string SenderName { get; set; }

        /// <summary>
        /// Gets or sets the name of the method.
        /// </summary>
        /// <value>
        /// The name of the method.
        /// </value>
        public string MethodName { get; set; }

        /// <summary>
        /// Gets or sets the parameters for the method.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public Dictionary<string, string> Parameters { get; set; }
    }
}

/*
 * Exception that adds a FriendlyOopsType category on top of the usual message and inner exception.
 * The type is fixed once at construction.
 */
namespace DorveTo.Core.Common.Domain.Exception {
    using System;

internal class FriendlyOopsException : Exception {
        private readonly FriendlyOopsType _type;

        public FriendlyOopsException(string message, FriendlyOopsType type, Exception innerException) : base(message, innerException) {
            _type = type;
        }

        public FriendlyOopsType Type {
            get { return _type; }
        }
    }
}

/*
 * Holds one boolean flag that can be written repeatedly, but only with the value of its first
 * write; a differing later write throws InvalidOperationException.
 */
using System;

namespace DorveTo.Core.Common.Toolkit.Observable
{
    /// <summary>
    /// Models a message where only a flag is exchanged. No event arguments are provided.
    /// </summary>
    /// <seealso cref="ReturnFlagEventMessage{T}"/>
    internal class ReturnFlagSignal
    {
        private static readonly string FlagInvalidWriteErrorMessage = "Failed to handle event: ReturnFlagSignal property 'ReturnFlag' cannot be set multiple times to different values";

        private bool _isReturnFlagDirty;
        private bool _returnFlag;

        public bool ReturnFlag
        {
            get => _returnFlag;

            set
            {
                // The first write always succeeds. For example, true then true is accepted, but
                // true then false throws.
                if (!_isReturnFlagDirty)
                {
                    _returnFlag = value;
                }
                else if (_returnFlag != value)
                {
                    throw new InvalidOperationException(FlagInvalidWriteErrorMessage);
                }

                _isReturnFlagDirty = true;
            }
        }
    }
}

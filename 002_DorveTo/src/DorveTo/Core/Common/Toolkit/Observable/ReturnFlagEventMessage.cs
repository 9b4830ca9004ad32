using System;

namespace DorveTo.Core.Common.Toolkit.Observable
{
    /// <summary>
    /// <para>
    /// Describes a message containing data and a flag by a participant declaring if the message was
    /// handled.
    /// </para>
    /// <para>
    /// This object law that the <see cref="ReturnFlag"/> flag cannot be set to differing values after
    /// the first <see cref="ReturnFlag"/> assignment.
    /// </para>
    /// </summary>
    /// <typeparam name="T">The specific message contract type.</typeparam>
    internal class ReturnFlagEventMessage<T>
    {
        private const string FlagInvalidWriteErrorMessage = "Failed to handle event: ReturnFlagEventMessage property 'ReturnFlag' cannot be set multiple times to different values.";

        private bool _isReturnFlagDirty;
        private bool _returnFlag;

        public ReturnFlagEventMessage(T eventArgs)
        {
            EventArgs = eventArgs;
        }

        public T EventArgs { get; set; }

        public bool ReturnFlag
        {
            get => _returnFlag;

            set
            {
                // The first assignment always succeeds, whatever its value, and marks the flag as
                // set.
                if (!_isReturnFlagDirty)
                {
                    _returnFlag = value;
                }
                else if (_returnFlag != value)
                {
                    // Once set, writing the opposite value throws InvalidOperationException;
                    // writing the same value again is accepted and changes nothing.
                    throw new InvalidOperationException(FlagInvalidWriteErrorMessage);
                }    // ignore requests to set the flag to the same value.

                // Also reached after a repeated equal write, so the dirty mark stays set and is
                // never cleared for the life of the message.
                _isReturnFlagDirty = true;
            }
        }
    }
}

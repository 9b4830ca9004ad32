    /// <summary>
    /// Carries a single status message to event handlers.
    /// </summary>
    internal sealed class StatusEventArgs : System.EventArgs
    {
        private string current;

        public string GetMessage()
        {
            return current;
        }

        internal void SetMessage(string value)
        {
            current = value;
        }
    }

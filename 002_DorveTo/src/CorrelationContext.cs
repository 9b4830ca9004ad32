    /// <summary>
    /// Keeps one string in a static field shared by all threads, returning null until it is set.
    /// </summary>
    public static class CorrelationContext {

        private static string correlationId;

        public static string GetCorrelationId() {
            return correlationId;
        }

        public static void SetCorrelationId(string value ) {
            correlationId = value;
        }
    }

/// <summary>
/// Tags a payload with an owner and an EnvelopeMode. The payload is an explicit-layout union whose
/// variants all start at offset 0, so writing one variant overwrites the others. A reader must
/// therefore know which variant was written.
/// </summary>
struct MessageEnvelope {
    public PartNumber Owner;
    public EnvelopeMode Mode;
    public MessageEnvelope.PayloadUnion Value;
    /// <summary>
    /// Every member is placed at offset 0, so the union is as large as its largest variants,
    /// BoundsData and ExtentsData, each three nint wide.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    public struct PayloadUnion {
        [System.Runtime.InteropServices.FieldOffset(0)]
        public MessageEnvelope.PayloadUnion.SingleHandle Single;
        [System.Runtime.InteropServices.FieldOffset(0)]
        public MessageEnvelope.PayloadUnion.PairHandle Pair;
        [System.Runtime.InteropServices.FieldOffset(0)]
        public MessageEnvelope.PayloadUnion.ExtentsData Extents;
        [System.Runtime.InteropServices.FieldOffset(0)]
        public MessageEnvelope.PayloadUnion.BoundsData Bounds;
        [System.Runtime.InteropServices.FieldOffset(0)]
        public MessageEnvelope.PayloadUnion.IndexHandle Index;
        [System.Runtime.InteropServices.FieldOffset(0)]
        public MessageEnvelope.PayloadUnion.MarkerHandle Marker;
        /// <summary>
        /// Min, Max and Step share memory with Width, Height and Depth of ExtentsData, and Min and
        /// Max also share memory with First and Second of PairHandle.
        /// </summary>
        public struct BoundsData {
            public nint Min;
            public nint Max;
            public nint Step;
        }
        /// <summary>
        /// SingleHandle, MarkerHandle and IndexHandle each wrap one nint at offset 0, so they read
        /// the same bits; only the type tells them apart.
        /// </summary>
        public struct SingleHandle {
            public nint Handle;
        }
        public struct MarkerHandle {
            public nint Handle;
        }
        public struct ExtentsData {
            public nint Width;
            public nint Height;
            public nint Depth;
        }
        public struct IndexHandle {
            public nint Handle;
        }
        public struct PairHandle {
            public nint First;
            public nint Second;
        }
    }
}

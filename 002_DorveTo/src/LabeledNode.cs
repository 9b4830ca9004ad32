    /// <summary>
    /// A named, ordered item that also carries a description string.
    /// </summary>
    internal sealed class LabeledNode : OrderedItemBase, IDescribedPayload, IVersionedItem, IPayloadReceiver
    {
        private readonly string _string;

        public LabeledNode(int id, string name, string @string) : base(id, name)
        {
            _string = @string;
        }

        public string GetDescription()
        {
            return _string;
        }

        protected override void Accept(MessageHandlerBase2 context)
        {
            // Passes itself back so the context picks the overload for this type.
            context.Handle(this);
        }
    }

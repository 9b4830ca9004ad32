/*
 * Serializable, mutable holder for a descriptor text, a number and a UseNumber flag. It has no
 * logic of its own, so callers decide how the three values combine.
 */
using System;

namespace DorveTo.Core.Common.Domain.NamingInfo {  
    [Serializable]
    internal class NamingInfo {
        private string _descriptor;
        private int _number;
        private bool _useNumber;

        public string Descriptor {
            get => _descriptor;
            set => _descriptor = value;
        }
        
        public int Number {
            get => _number;
            set => _number = value;
        }

        public bool UseNumber {
            get => _useNumber;
            set => _useNumber = value;
        }
    }
}

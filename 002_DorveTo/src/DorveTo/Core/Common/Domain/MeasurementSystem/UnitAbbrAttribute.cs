/*
 * Attribute, allowed only on fields, that stores one abbreviation string from its constructor and
 * exposes it for reading; only subclasses may change it.
 */
using System;

namespace DorveTo.Core.Common.Domain.MeasurementSystem {
    [AttributeUsage(AttributeTargets.Field)]
    internal class UnitAbbrAttribute : Attribute {
        private string _abbr;

        public UnitAbbrAttribute(string abbr) {
            Abbr = abbr;
        }

        public string Abbr {
            get => _abbr;
            protected set => _abbr = value;
        }
    }
}

/*
 * Attribute that holds one double conversion factor, passed to its constructor and readable by any
 * code, for mapping a unit to its default unit.
 */
using System;

namespace DorveTo.Core.Common.Domain.MeasurementSystem {
    internal class ToDefaultUnitConversionFactorAttribute : Attribute {
        private double _factor;

        public ToDefaultUnitConversionFactorAttribute(double conversionFactor) {
            Factor = conversionFactor;
        }

        public double Factor {
            get => _factor;
            protected set => _factor = value;
        }
    }
}

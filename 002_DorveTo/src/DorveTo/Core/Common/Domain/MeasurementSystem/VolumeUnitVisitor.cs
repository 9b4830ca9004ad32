/*
 * Abstract visitor that turns a VolumeUnit value into a call to one of five abstract hooks.
 * Subclasses handle each volume unit in its own method instead of switching on the enum
 * themselves.
 */
using System;
using DorveTo.Core.Common.Toolkit.Enum;

namespace DorveTo.Core.Common.Domain.MeasurementSystem {
    internal abstract class VolumeUnitVisitor : EnumVisitorBase<VolumeUnit> {

        public void Visit(VolumeUnit unit) {
            switch (unit) {
                case VolumeUnit.CubicMeter:
                    VisitCubicMeter();
                    break;
                case VolumeUnit.CubicFoot:
                    VisitCubicFoot();
                    break;
                case VolumeUnit.CubicYard:
                    VisitCubicYard();
                    break;
                case VolumeUnit.CubicUSSurveyFoot:
                    VisitCubicUSSurveyFoot();
                    break;
                case VolumeUnit.CubicUSSurveyYard:
                    VisitCubicUSSurveyYard();
                    break;
                // Any value outside the five named members, such as an integer cast to VolumeUnit,
                // throws ArgumentOutOfRangeException instead of being silently skipped.
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, null);
            }
        }

        protected abstract void VisitCubicMeter();
        protected abstract void VisitCubicFoot();
        protected abstract void VisitCubicYard();
        protected abstract void VisitCubicUSSurveyFoot();
        protected abstract void VisitCubicUSSurveyYard();
    }
}

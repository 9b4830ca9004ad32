/*
 * Maps each ProjectItemType value that has a case to its own hook, so that a subclass handles item
 * types in one place. Callers pass a value to Visit, and the switch calls exactly one abstract
 * Visit method. The hooks return nothing, so the subclass keeps whatever result or state a hook
 * produces. Adding an enum member needs a new case here and a new abstract method, and the
 * abstract method forces every subclass to implement it.
 */
using System;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Enum;

namespace DorveTo.Core.Common.Domain.ProjectItem
{
    internal abstract class ProjectItemTypeVisitor : EnumVisitorBase<ProjectItemType>
    {
        /// <summary>
        /// Dispatch is one-to-one, and the order of cases and declarations does not matter: for
        /// example ProjectItemType.Stockpile goes to VisitStockpile, even though that hook is
        /// declared last below.
        /// </summary>
        public void Visit(ProjectItemType projectItemType)
        {
            switch (projectItemType)
            {
                case ProjectItemType.Boundary:
                    VisitBoundary();
                    break;
                case ProjectItemType.Contour:
                    VisitContour();
                    break;
                case ProjectItemType.Dem:
                    VisitDem();
                    break;
                case ProjectItemType.Measurement:
                    VisitMeasurement();
                    break;
                case ProjectItemType.OffsetTerrainModifier:
                    VisitOffsetTerrainModifier();
                    break;
                case ProjectItemType.Orthophoto:
                    VisitOrthophoto();
                    break;
                case ProjectItemType.Surface:
                    VisitSurface();
                    break;
                case ProjectItemType.SurveyLine:
                    VisitSurveyLine();
                    break;
                case ProjectItemType.SurveyPoint:
                    VisitSurveyPoint();
                    break;
                case ProjectItemType.TinTerrainModifier:
                    VisitTinTerrainModifier();
                    break;
                case ProjectItemType.Position:
                    VisitPosition();
                    break;
                case ProjectItemType.CutFillMap:
                    VisitCutFillMap();
                    break;
                case ProjectItemType.Stockpile:
                    VisitStockpile();
                    break;
                case ProjectItemType.Multipoint:
                    VisitMultipoint();
                    break;
                case ProjectItemType.Profile:
                    VisitProfile();
                    break;
                case ProjectItemType.Water:
                    VisitWater();
                    break;
                // Reached for any value without a case, such as an integer cast to ProjectItemType
                // that names no member; the exception carries the parameter name and the offending
                // value.
                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(projectItemType),
                        projectItemType,
                        @"Unexpected project item type.");
            }
        }

        /// <summary>
        /// Each hook takes no argument, so an implementation that needs the item or its data must
        /// hold it in its own fields before Visit is called.
        /// </summary>
        protected abstract void VisitBoundary();

        protected abstract void VisitContour();

        protected abstract void VisitDem();

        protected abstract void VisitMeasurement();

        protected abstract void VisitOffsetTerrainModifier();

        protected abstract void VisitOrthophoto();

        protected abstract void VisitSurface();

        protected abstract void VisitSurveyLine();

        protected abstract void VisitSurveyPoint();

        protected abstract void VisitTinTerrainModifier();

        protected abstract void VisitPosition();

        protected abstract void VisitCutFillMap();

        protected abstract void VisitMultipoint();

        protected abstract void VisitProfile();

        protected abstract void VisitWater();

        protected abstract void VisitStockpile();
    }
}

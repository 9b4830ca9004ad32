/*
 * Dispatches each PropertyType value to a matching abstract hook, so a subclass supplies
 * per-property behaviour. Visit and the hooks return nothing, so the subclass keeps any result in
 * its own state. A reflection check can confirm, for each enum member, that a method named Visit
 * plus the member's name is declared on this class.
 */
using System;
using DorveTo.Core.Common.Domain.Project;

namespace DorveTo.Core.Common.Domain.Property
{
    internal abstract class PropertyTypeVisitor
    {
        static PropertyTypeVisitor()
        {
        }


        /// <summary>
        /// Walks Enum.GetValues and builds each name by prefixing Visit, for example
        /// PropertyType.Tin gives VisitTin. It looks the name up among instance methods of any
        /// visibility, which includes the protected abstract hooks below. The first member without
        /// such a method stops the loop with an InvalidOperationException naming that method and
        /// this class.
        /// </summary>
        private static void VerifyEnumVisitMethods()
        {
            foreach (PropertyType item in Enum.GetValues(typeof(PropertyType)))
            {
                string methodName = $"Visit{item}";

                // The lookup is against PropertyTypeVisitor itself, not a subclass, so it checks
                // the declarations here rather than any implementation; a second overload with the
                // same name would make GetMethod throw AmbiguousMatchException.
                if (typeof(PropertyTypeVisitor).GetMethod(methodName, System.Reflection.BindingFlags.Instance |
                                                                      System.Reflection.BindingFlags.NonPublic |
                                                                      System.Reflection.BindingFlags.Public) == null)
                {
                    throw new InvalidOperationException(
                        "The " + methodName + " method has not been declared in the " +
                        typeof(PropertyTypeVisitor).Name);
                }
            }
        }

        /// <summary>
        /// Exactly one hook runs per call, and the hook gets no argument, so any property data it
        /// needs must already be held by the subclass.
        /// </summary>
        public void Visit(PropertyType propertyType)
        {
            // A new PropertyType member needs both a case here and an abstract hook. The
            // reflection check sees only the hook, so a missing case surfaces only at run time,
            // through the default branch.
            switch (propertyType)
            {
                case PropertyType.ContourInterval:
                    VisitContourInterval();
                    break;
                case PropertyType.ContourLines:
                    VisitContourLines();
                    break;
                case PropertyType.IsVisible:
                    VisitIsVisible();
                    break;
                case PropertyType.LayerId:
                    VisitLayerId();
                    break;
                case PropertyType.LayerName:
                    VisitLayerName();
                    break;
                case PropertyType.LineColor:
                    VisitLineColor();
                    break;
                case PropertyType.LineThickness:
                    VisitLineThickness();
                    break;
                case PropertyType.Location:
                    VisitLocation();
                    break;
                case PropertyType.Descriptor:
                    VisitDescriptor();
                    break;
                case PropertyType.Offset:
                    VisitOffset();
                    break;
                case PropertyType.Polygon2D:
                    VisitPolygon2D();
                    break;
                case PropertyType.Polygon3D:
                    VisitPolygon3D();
                    break;
                case PropertyType.Polyline3D:
                    VisitPolyline3D();
                    break;
                case PropertyType.ReadOrder:
                    VisitReadOrder();
                    break;
                case PropertyType.SymbolColor:
                    VisitSymbolColor();
                    break;
                case PropertyType.SymbolShape:
                    VisitSymbolShape();
                    break;
                case PropertyType.SymbolSize:
                    VisitSymbolSize();
                    break;
                case PropertyType.Tin:
                    VisitTin();
                    break;
                case PropertyType.TinTerrainModifierType:
                    VisitTinTerrainModifierType();
                    break;
                case PropertyType.ValidatedFileName:
                    VisitValidatedFileName();
                    break;
                case PropertyType.VolumeHistory:
                    VisitVolumeHistory();
                    break;
                case PropertyType.ProfileLine:
                    VisitProfileLine();
                    break;
                // Values with no case, such as an integer cast that names no enum member, throw
                // with the parameter name and value but no message text.
                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(propertyType),
                        propertyType,
                        null);
            }
        }

        protected abstract void VisitContourInterval();

        protected abstract void VisitContourLines();

        protected abstract void VisitIsVisible();

        protected abstract void VisitLayerId();

        protected abstract void VisitLayerName();

        protected abstract void VisitLineColor();

        protected abstract void VisitLineThickness();

        protected abstract void VisitLocation();

        protected abstract void VisitDescriptor();

        protected abstract void VisitOffset();

        protected abstract void VisitPolygon2D();

        protected abstract void VisitPolygon3D();

        protected abstract void VisitPolyline3D();

        protected abstract void VisitReadOrder();

        protected abstract void VisitSymbolColor();

        protected abstract void VisitSymbolShape();

        protected abstract void VisitSymbolSize();

        protected abstract void VisitTin();

        protected abstract void VisitTinTerrainModifierType();

        protected abstract void VisitValidatedFileName();

        protected abstract void VisitVolumeHistory();

        protected abstract void VisitProfileLine();
    }
}

/*
 * Marks an enum member with its pixel width. LineThicknessHelper reads these widths to build its
 * lookup.
 */
namespace DorveTo.Core.Common.Domain.Drawing {
    using System;

    /// <summary>
    /// Enum members are fields, so this limits the attribute to enum values and other fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
internal class ThicknessInPixelsAttribute : Attribute {
        public ThicknessInPixelsAttribute(double pixels) {
            Pixels = pixels;
        }

        public double Pixels { get; protected set; }
    }
}

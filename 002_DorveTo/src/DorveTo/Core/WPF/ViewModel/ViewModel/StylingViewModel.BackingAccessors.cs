/*
 * Gives StylingViewModel private properties whose getters and setters each only read or write one
 * field, with no checks, conversions or other side effects. Other parts of the partial class share
 * this state through these names, so a value set through one property is seen at once by anything
 * that reads the same field.
 */
using System.Collections.Generic;
using System.Windows;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    internal partial class StylingViewModel : ViewModelBase
    {
        // The fields under the Active*/Selection* and contextual-visibility properties
        // (StylingViewModel.StyleProperties.cs), which the properties below read under their other names.
        private LineThickness primaryLineThickness, secondaryLineThickness;
        /// <summary>
        /// Nullable, unlike primaryLineThickness, so it can hold null as well as a thickness; the
        /// two fields are separate, and setting one leaves the other unchanged.
        /// </summary>
        private LineThickness? optionalPrimaryLineThickness;
        private bool isOutlineVisible, isLabelVisible, isGridVisible, isDashed, isRounded, isShadowed, isSmoothed, isInteractive;
        /// <summary>
        /// Neither field has an initializer, so both are null until assigned, and readers of
        /// FontFamilies or LineStyleNames must allow for null.
        /// </summary>
        private IEnumerable<string> fontFamilies, lineStyleNames;
        /// <summary>
        /// scale starts at 0.0 and optionalScale at null; the two are independent, so writing one
        /// never updates the other.
        /// </summary>
        private double scale;
        private double? optionalScale;

        private LineThickness PrimaryLineThickness
        {
            get => primaryLineThickness;
            set => primaryLineThickness = value;
        }

        private LineThickness? OptionalPrimaryLineThickness
        {
            get => optionalPrimaryLineThickness;
            set => optionalPrimaryLineThickness = value;
        }

        private LineThickness SecondaryLineThickness
        {
            get => secondaryLineThickness;
            set => secondaryLineThickness = value;
        }

        private LineThickness? OptionalSecondaryLineThickness
        {
            get => optionalSecondaryLineThickness;
            set => optionalSecondaryLineThickness = value;
        }

        /// <summary>
        /// Every boolean property here reads false until it is set, since none of their fields is
        /// initialized.
        /// </summary>
        private bool IsOutlineVisible
        {
            get => isOutlineVisible;
            set => isOutlineVisible = value;
        }

        private bool IsLabelVisible
        {
            get => isLabelVisible;
            set => isLabelVisible = value;
        }

        private bool IsGridVisible
        {
            get => isGridVisible;
            set => isGridVisible = value;
        }

        private bool IsDashed
        {
            get => isDashed;
            set => isDashed = value;
        }

        private bool IsRounded
        {
            get => isRounded;
            set => isRounded = value;
        }

        private bool IsShadowed
        {
            get => isShadowed;
            set => isShadowed = value;
        }

        /// <summary>
        /// The getter returns the stored reference without copying it, so later changes to a
        /// mutable collection passed in are visible through this property.
        /// </summary>
        private IEnumerable<string> FontFamilies
        {
            get => fontFamilies;
            set => fontFamilies = value;
        }

        private bool IsSmoothed
        {
            get => isSmoothed;
            set => isSmoothed = value;
        }

        private bool IsInteractive
        {
            get => isInteractive;
            set => isInteractive = value;
        }

        private IEnumerable<string> LineStyleNames
        {
            get => lineStyleNames;
            set => lineStyleNames = value;
        }

        /// <summary>
        /// There is no range check, so zero, negative or NaN values are stored as given.
        /// </summary>
        private double Scale
        {
            get => scale;
            set => scale = value;
        }

        /// <summary>
        /// Null passes straight through, and nothing here falls back to Scale when the value is
        /// null.
        /// </summary>
        private double? OptionalScale
        {
            get => optionalScale;
            set => optionalScale = value;
        }
    }
}

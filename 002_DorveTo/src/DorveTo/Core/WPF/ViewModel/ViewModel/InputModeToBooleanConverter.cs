/*
 * Converts an InputMode to a bool for the group named in the converter parameter, which is true
 * only when the mode equals that group's stored mode. Group modes live in static properties that
 * all instances share, and they are read on every conversion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DorveTo.Core.Common.Domain.Input;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    internal class InputModeToBooleanConverter : IValueConverter
    {
        public static InputMode ActiveBoundaryDrawingGroupMode { get; set; }

        public static InputMode ActivePolylineDrawingGroupMode { get; set; }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool matches = false;
            if (value is InputMode inputMode)
            {
                string inputModeGroup = parameter as string;
                // A missing or non-string parameter, or an unknown group name, leaves the result
                // false.
                if (inputModeGroup != null && GetInputModeForInputModeGroup(inputModeGroup) is { } inputModeForGroup)
                {
                    matches = inputMode == inputModeForGroup;
                }
            }

            return matches;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False, a non-bool value or an unknown group all give Default; for example, false
            // with "boundarydrawing" returns Default.
            InputMode result = InputMode.Default;
            if (value is bool isInputMode)
            {
                string inputModeGroup = parameter as string;
                if (isInputMode && inputModeGroup != null)
                {
                    if (GetInputModeForInputModeGroup(inputModeGroup) is { } inputModeForGroup)
                    {
                        result = inputModeForGroup;
                    }
                }
            }

            return result;
        }

        private static InputMode? GetInputModeForInputModeGroup(string inputModeGroup)
        {
            // Lowercasing makes the match case-insensitive, so "BoundaryDrawing" hits the first
            // case.
            inputModeGroup = inputModeGroup.ToLowerInvariant();
            switch (inputModeGroup)
            {
                case "boundarydrawing": return ActiveBoundaryDrawingGroupMode;
                case "polylinedrawing": return ActivePolylineDrawingGroupMode;
            }

            // Null marks an unrecognized group, which both callers treat as no match.
            return null;
        }
    }
}

/*
 * Computes step sizes from an ordered table of (threshold, step) pairs. The first pair whose
 * threshold the magnitude reaches is chosen, and its step is trimmed so the value lands on a
 * multiple of it. Negative values are mirrored into the other method. A second class holds the
 * theme color and a fixed drawing palette.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace DorveTo.Core.WPF.ViewModel.Helper
{

	static class IncrementHelper
	{
		/// <summary>
		/// The table must be sorted by falling threshold, since the first hit wins. Example with
		/// the defaults: 12.3 fails 50 and meets 10, and 12.3 % 10 = 2.3 gives a step of 7.7,
		/// landing on 20.
		/// </summary>
		public static double GetIncrement(IReadOnlyList<Tuple<double, double>> incrementValues, double smallestIncrement,
			double currentValue, bool allowZero = true)
		{

			// Method for getting incrememnt if negative.
			if (currentValue < 0)
				return GetDecrement(incrementValues, smallestIncrement, -currentValue, allowZero);

			double? result = null;

			for (int i = 0; i < incrementValues.Count; i++)
			{
				(double currentIfGreaterThanThis, double preferredIncrement) = incrementValues[i];

				// Uses >= where GetDecrement uses >. At exactly 10, the increment step is 10 (to
				// 20), while the decrement falls to the 1 tier (to 9).
				if (Math.Abs(currentValue) >= currentIfGreaterThanThis)
				{
					result = GetActualIncrement(preferredIncrement);

					// Found an increment to use
					break;
				}
			}

			if (result is null)
				result = GetActualIncrement(smallestIncrement);

			if (!allowZero && Math.Abs(currentValue + result.Value) < 0.01)
				result += smallestIncrement;

			return result.Value;

			double GetActualIncrement(double preferredIncrement)
			{
				double remainder = currentValue % preferredIncrement;

				// The 0.01 tolerance treats float remainders such as 9.9999 as a whole multiple,
				// so the full step is taken.
				if (remainder < 0.01 || preferredIncrement - remainder < 0.01)
					return preferredIncrement;

				return preferredIncrement - remainder;
			}
		}

		public static double GetDecrement(IReadOnlyList<Tuple<double, double>> decrementValues,
			double smallestDecrement,
			double currentValue, bool allowZero = true)
		{
			// The method makes use of the GetIncrement method to make computation simpler.

			// Method for getting incrememnt if negative.
			if (currentValue < 0)
				return GetIncrement(decrementValues, smallestDecrement, -currentValue, allowZero);

			double? result = null;

			for (int i = 0; i < decrementValues.Count; i++)
			{
				(double currentIfCurrentValueGreater, double preferredDecrement) = decrementValues[i];

				// Strict comparison, so a value sitting on a threshold steps down using the next
				// smaller tier.
				if (Math.Abs(currentValue) > currentIfCurrentValueGreater)
				{
					result = GetActualDecrement(preferredDecrement);

					// Found a decerement to use
					break;
				}
			}

			if (result is null)
				result = GetActualDecrement(smallestDecrement);

			// Example: at 0.05, below every threshold, the smallest step 0.05 would reach 0. With
			// allowZero false the step becomes 0.1, landing on -0.05.
			if (!allowZero && Math.Abs(currentValue - result.Value) < 0.01)
				result = result.Value + smallestDecrement;

			return result.Value;

			double GetActualDecrement(double preferredDecrement)
			{
				double remainder = currentValue % preferredDecrement;

				if (remainder < 0.01 || preferredDecrement - remainder < 0.01)
					return preferredDecrement;

				// Returns the remainder itself, so 12.3 steps down by 2.3 to 10.
				return remainder;
			}
		}

		/// <summary>
		/// Smallest step 0.05 applies when no threshold is reached, below 0.3 for increments.
		/// </summary>
		static public (IReadOnlyList<Tuple<double, double>>, double ) GetDefaultIncrementValues()
		{
			List<Tuple<double, double>> result = new List<Tuple<double, double>>();

			result.Add(new Tuple<double, double>(50, 50));
			result.Add(new Tuple<double, double>(10, 10));
			result.Add(new Tuple<double, double>(1, 1));
			result.Add(new Tuple<double, double>(.3, 0.1));


			double defaultSmallestIncrement = 0.05;

		   return (result, defaultSmallestIncrement);
		}
	}

	/// <summary>
	/// ThemeColor is parsed from a hex resource string once, when the type is first used.
	/// DrawThemeColors lists ten colors in a fixed order.
	/// </summary>
	static class ThemeColorHelper
	{
		public readonly static DorveTo.Core.Common.Toolkit.Color.Color ThemeColor = DorveTo.Core.Common.Facade.ColorFacade.ToColorFromHex(DorveTo.Core.Resources.ColorStrings.DefaultThemeColor);
		public readonly static DorveTo.Core.Common.Toolkit.Color.Color[] DrawThemeColors = new[]
		{
			DorveTo.Core.Common.Toolkit.Color.Colors.Red,
			DorveTo.Core.Common.Toolkit.Color.Colors.Yellow,
			DorveTo.Core.Common.Toolkit.Color.Colors.Green,
			DorveTo.Core.Common.Toolkit.Color.Colors.Cyan,
			DorveTo.Core.Common.Toolkit.Color.Colors.Blue,
			DorveTo.Core.Common.Toolkit.Color.Colors.Magenta,
			DorveTo.Core.Common.Toolkit.Color.Colors.White,
			DorveTo.Core.Common.Toolkit.Color.Color.FromRgb(192, 192, 192),
			DorveTo.Core.Common.Toolkit.Color.Colors.Gray,
			DorveTo.Core.Common.Toolkit.Color.Colors.Black
		};
	}
}

/*
 * Orders strings first by their text and then by an embedded dotted number. SplitTrailingNumber
 * cuts out the last run of digits and dots, e.g. "file1.2.txt" gives the number "1.2" and the name
 * "file.txt". Names are compared case-insensitively with the invariant culture; only on a tie are
 * the numbers compared part by part. One shared instance is exposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// ファイル名の並び替えを安定させる比較オブジェクト。
/// </summary>
internal sealed class VersionStringComparer : IComparer<string>
{
	private static readonly VersionStringComparer _singleton = new VersionStringComparer();

	public static VersionStringComparer GetInstance()
	{
		return _singleton;
	}

	public int Compare(string x, string y)
	{
		var split1 = SplitTrailingNumber(x);
		var split2 = SplitTrailingNumber(y);

        int stringResult = string.Compare(split1.Item2, split2.Item2, System.StringComparison.InvariantCultureIgnoreCase);
		if (stringResult != 0)
			return stringResult;

        var separator = new [] { '.' };
        var numbersX = GetNumbers(split1.Item1, ref separator);
        var numbersY = GetNumbers(split2.Item1, ref separator);

		// The parts are compared pairwise up to the shorter list, so "a10" sorts after "a9" and is
		// not ordered by characters.
		var firstDifference = numbersX.Zip(numbersY, (_x, _y) => _x.CompareTo(_y)).Where(_x => _x != 0).ToList();
		if (firstDifference.Any())
		{
			return firstDifference.First();
		}

		// When one list is a prefix of the other, the shorter comes first: "a1.2" sorts before
		// "a1.2.1".
		return numbersX.Count().CompareTo(numbersY.Count());
	}

	#region HelperMethods

	internal static Tuple<string, string> SplitTrailingNumber(string target)
	{
		int? position = null;
		int? nameStartPosition = null; 

		for (int index = target.Length - 1; index >= 0; index--)
		{
			var c = target[index];

			if (Char.IsNumber(c))
			{
				if (!position.HasValue)
					position = index;
			}
			else if (c != '.' && position.HasValue)
			{
				// Once a digit has been seen, the first character that is neither a digit nor a
				// dot ends the run; dots after the last digit stay in the name.
				nameStartPosition = index + 1;
				break;
			}
		}
		// The run reaches the start of the string, as in "1.2".
		if (position.HasValue && !nameStartPosition.HasValue)
			nameStartPosition = 0;

		// With no digits the number is empty and the whole string is the name.
		return new Tuple<string, string>(
			nameStartPosition.HasValue ? target.Substring(nameStartPosition.Value, position.Value - nameStartPosition.Value + 1) : String.Empty,
			nameStartPosition.HasValue ? target.Substring(0, nameStartPosition.Value) + target.Substring(position.Value + 1) : target);
	}

	/// <summary>
	/// Parts that int.TryParse rejects, such as runs too long for int or characters like '½' that
	/// Char.IsNumber accepts, become int.MinValue and sort before every parsed part.
	/// </summary>
	private static List<int> GetNumbers(string target, ref char[] separator)
	{
        // Empty pieces are dropped, so "1..2" gives [1, 2].
        var splitTarget = target.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
		//変換できた場合はその数字を、できなかった場合はInt.MinValueの値を返す
        return splitTarget.Select(x =>
                                  int.TryParse(x, 
                                  System.Globalization.NumberStyles.Number, 
                                  System.Globalization. CultureInfo.InvariantCulture, 
                                  out var result) ? result : int.MinValue).ToList();
	}

	#endregion
}

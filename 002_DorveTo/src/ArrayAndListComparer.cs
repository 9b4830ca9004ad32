/*
 * Compares arrays element by element and lists by membership, computes order-independent hash
 * codes by summing element hashes, and tests doubles for equality within a relative tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ArrayAndListComparer
{
	public static bool ArraysEqual<TMember>(TMember[] a, TMember[] b)
	{
		if (a.Length != b.Length)
		{
			return false;
		}
		// Calls Equals on a's element, so a null element in a throws rather than comparing.
		return !a.Where((TMember m, int i) => !m.Equals(b[i])).Any();
	}

	public static int ArrayHashCode<TMember>(TMember[] a)
	{
		int hash = 0;
		for (int i = 0; i < a.Length; i++)
		{
			hash += a[i].GetHashCode();
		}
		return hash;
	}

	public static bool ListsEqual<TValue>(List<TValue> a, List<TValue> b)
	{
		if (a.Count != b.Count)
		{
			return false;
		}
		// Each item of a only needs to occur somewhere in b; order and repeat counts are not
		// checked.
		return a.Select((TValue item) => b.Contains(item)).All((bool x) => x);
	}

	public static int ListHashCode<TMember>(List<TMember> a)
	{
		int hash = 0;
		if (a != null)
		{
			foreach (TMember item in a)
			{
				hash += item.GetHashCode();
			}
		}
		return hash;
	}

	public static bool DoublesApproximatelyEqual(double a, double b, double c)
	{
		double absA = Math.Abs(a);
		double absB = Math.Abs(b);
		double difference = Math.Abs(a - b);
		if (a == b)
		{
			return true;
		}
		// Beside zero a relative difference is meaningless, so c acts as an absolute tolerance
		// here.
		if (a == 0.0 || b == 0.0 || difference < double.Epsilon)
		{
			return difference < c;
		}
		// Relative test: a=100, b=101, c=0.01 gives 1/201 ≈ 0.005, which is below c, so true.
		return difference / (absA + absB) < c;
	}
}

/*
 * Picks page break points by item index: ChooseBreakPoint applies a minimum, an optional
 * alternative and a BreakScope's keep-together and widow rules, and FitsWithin compares sizes with
 * a 0.01 tolerance.
 */
using System;

internal static class BreakMath
{
	public const double Tolerance = 0.01;

	public const double BaseLength = 12.0;

	private const double MinimumSpaceFactor = 1.5;

	private const double SmallSpaceFactor = 0.25;

	/// <summary>
	/// Example: size 12 and line height 14 give max(18, 14 + 3) = 18.
	/// </summary>
	public static double ComputeMinimumSpace(double size, double lineHeight)
	{
		return Math.Max(MinimumSpaceFactor * size, lineHeight + SmallSpaceFactor * size);
	}

	public static double ComputeSmallSpace(double size)
	{
		return SmallSpaceFactor * size;
	}

	public static int ChooseBreakPoint(int index, int minimum, int alternative, bool preferAlternative, bool alternativeFits, in BreakScope scope)
	{
		if (index <= minimum)
		{
			return index;
		}
		if (preferAlternative && alternativeFits && alternative >= minimum)
		{
			return alternative;
		}
		if (scope.Start >= 0 && index > scope.Start && index < scope.End)
		{
			if (scope.KeepTogether && scope.FitsFullPage && scope.Start >= minimum)
			{
				return scope.Start;
			}
			if (!scope.WidowControl)
			{
				return index;
			}
			int breakIndex = index;
			// Widow control example: Start 10, End 13, index 12 moves to 11 (one item would be
			// left after), then to 10 (one item would be left before); if 10 is below the minimum,
			// 11 is kept.
			if (scope.End - breakIndex == 1)
			{
				breakIndex--;
			}
			int firstStep = breakIndex;
			if (breakIndex - scope.Start == 1)
			{
				breakIndex = scope.Start;
			}
			if (breakIndex < minimum)
			{
				breakIndex = firstStep;
			}
			return breakIndex;
		}
		return index;
	}

	public static int FindBreakIndex(int start, Func<int, bool> keepsWithNext, Func<int, bool> isBoundary)
	{
		int index = start;
		while (index > 0 && keepsWithNext(index - 1) && !isBoundary(index))
		{
			index--;
		}
		return index;
	}

	public static bool FitsWithin(double value, double limit)
	{
		return value <= limit + Tolerance;
	}
}

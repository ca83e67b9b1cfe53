/*
 * An immutable value that marks a run of item indices for ChooseBreakPoint, along with flags
 * saying how a break inside the run is adjusted. It has value equality, ToString formatting and
 * deconstruction over all five members.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal readonly struct BreakScope : IEquatable<BreakScope>
{
	/// <summary>
	/// First index of the scope. A break is adjusted only when it falls strictly after Start and
	/// strictly before End, and KeepTogether can move the break back to Start.
	/// </summary>
	public int Start
	{
		get;
		init;
	}

	public int End
	{
		get;
		init;
	}

	/// <summary>
	/// When set, ChooseBreakPoint avoids leaving a single item on either side of a break inside the
	/// scope.
	/// </summary>
	public bool WidowControl
	{
		get;
		init;
	}

	/// <summary>
	/// Has an effect only when FitsFullPage is also set and Start is not below the minimum break
	/// index.
	/// </summary>
	public bool KeepTogether
	{
		get;
		init;
	}

	public bool FitsFullPage
	{
		get;
		init;
	}

	/// <summary>
	/// A Start of -1 fails the Start &gt;= 0 test in ChooseBreakPoint, so this value turns off all
	/// scope handling.
	/// </summary>
	public static BreakScope Empty => new BreakScope(-1, -1, WidowControl: false, KeepTogether: false, FitsFullPage: false);

	public BreakScope(int Start, int End, bool WidowControl, bool KeepTogether, bool FitsFullPage)
	{
		this.Start = Start;
		this.End = End;
		this.WidowControl = WidowControl;
		this.KeepTogether = KeepTogether;
		this.FitsFullPage = FitsFullPage;
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("BreakScope");
		stringBuilder.Append(" { ");
		if (PrintMembers(stringBuilder))
		{
			stringBuilder.Append(' ');
		}
		stringBuilder.Append('}');
		return stringBuilder.ToString();
	}

	private bool PrintMembers(StringBuilder builder)
	{
		builder.Append("Start = ");
		builder.Append(Start.ToString());
		builder.Append(", End = ");
		builder.Append(End.ToString());
		builder.Append(", WidowControl = ");
		builder.Append(WidowControl.ToString());
		builder.Append(", KeepTogether = ");
		builder.Append(KeepTogether.ToString());
		builder.Append(", FitsFullPage = ");
		builder.Append(FitsFullPage.ToString());
		return true;
	}

	public static bool operator !=(BreakScope left, BreakScope right)
	{
		return !(left == right);
	}

	public static bool operator ==(BreakScope left, BreakScope right)
	{
		return left.Equals(right);
	}

	public override int GetHashCode()
	{
		// Each member's hash is folded into the running value with the same multiplier, so scopes
		// that compare equal always hash equal.
		return (((EqualityComparer<int>.Default.GetHashCode(Start) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(End)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(WidowControl)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(KeepTogether)) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(FitsFullPage);
	}

	public override bool Equals(object? obj)
	{
		if (obj is BreakScope)
		{
			return Equals((BreakScope)obj);
		}
		return false;
	}

	public bool Equals(BreakScope other)
	{
		if (EqualityComparer<int>.Default.Equals(Start, other.Start) && EqualityComparer<int>.Default.Equals(End, other.End) && EqualityComparer<bool>.Default.Equals(WidowControl, other.WidowControl) && EqualityComparer<bool>.Default.Equals(KeepTogether, other.KeepTogether))
		{
			return EqualityComparer<bool>.Default.Equals(FitsFullPage, other.FitsFullPage);
		}
		return false;
	}

	public void Deconstruct(out int Start, out int End, out bool WidowControl, out bool KeepTogether, out bool FitsFullPage)
	{
		Start = this.Start;
		End = this.End;
		WidowControl = this.WidowControl;
		KeepTogether = this.KeepTogether;
		FitsFullPage = this.FitsFullPage;
	}
}

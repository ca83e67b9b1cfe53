using System;
using System.Globalization;
using Client.Controls;
using Foundation;

namespace Client
{
	/// <summary>
	/// Lets a field take only an unsigned integer written in base 10 that fits the width IntBase gives
	/// (32 or 64 bits); an empty field is allowed.
	/// </summary>
	[Register("DecimalFormatter")]
	public class DecimalFormatter : NSFormatter
	{
		public DecimalFormatter()
		{
		}

		public DecimalFormatter(NSCoder coder) : base(coder)
		{
		}

		public DecimalFormatter(IntPtr handle) : base(handle)
		{
		}

		public IntegerBase IntBase { get; set; }

		public override bool IsPartialStringValid(string partialString, out string newString, out NSString error)
		{
			newString = null;
			error = null;
			return string.IsNullOrEmpty(partialString) || (IntBase == IntegerBase.Unsigned32bits
				? uint.TryParse(partialString, NumberStyles.None, CultureInfo.InvariantCulture, out _)
				: ulong.TryParse(partialString, NumberStyles.None, CultureInfo.InvariantCulture, out _));
		}
	}
}

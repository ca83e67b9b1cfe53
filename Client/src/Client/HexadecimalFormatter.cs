using System;
using System.Globalization;
using Client.Controls;
using Foundation;

namespace Client
{
	/// <summary>
	/// Lets a field take only an unsigned integer written in base 16 that fits the width IntBase gives
	/// (32 or 64 bits); an empty field is allowed.
	/// </summary>
	[Register("HexadecimalFormatter")]
	public class HexadecimalFormatter : NSFormatter
	{
		public HexadecimalFormatter()
		{
		}

		public HexadecimalFormatter(NSCoder coder) : base(coder)
		{
		}

		public HexadecimalFormatter(IntPtr handle) : base(handle)
		{
		}

		public IntegerBase IntBase { get; set; }

		public override bool IsPartialStringValid(string partialString, out string newString, out NSString error)
		{
			newString = null;
			error = null;
			return string.IsNullOrEmpty(partialString) || (IntBase == IntegerBase.Unsigned32bits
				? uint.TryParse(partialString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _)
				: ulong.TryParse(partialString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _));
		}
	}
}

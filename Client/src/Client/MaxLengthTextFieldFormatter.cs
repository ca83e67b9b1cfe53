/*
 * NSFormatter for text fields that caps input at a fixed length and passes text through as an
 * NSString unchanged; with maxLength 5, typing a sixth character is rejected and the field keeps
 * its previous text.
 */
using System;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client
{
	public class MaxLengthTextFieldFormatter : NSFormatter
	{

		private readonly int maxLength;

		public MaxLengthTextFieldFormatter(int maxLength)
		{
			this.maxLength = maxLength;
		}

		public override bool IsPartialStringValid(ref string partialString, out NSRange proposedSelRange, string origString,
			NSRange origSelRange, out string error)
		{
			proposedSelRange = new NSRange();
			error = string.Empty;


			return partialString.Length <= this.maxLength;
		}

		public override string StringFor(NSObject value)
		{
			if (value == null)
			{
				return string.Empty;
			}

			return value.ToString();
		}

		[Export("getObjectValue:forString:errorDescription:")]
		private bool ObjectFor(IntPtr objectFor, string forString, IntPtr errorDescription)
		{
			var str = forString.ToNSString();

			// Writes the NSString's handle into the caller-supplied out pointer and always reports
			// success.
			Marshal.WriteIntPtr(objectFor, str.Handle);

			return true;
		}
	}
}

/*
 * A formatter that shows any object by its ToString text and accepts typed text only when every
 * character is an ASCII digit from 0 to 9. GetObjectValue is exported under the Cocoa selector, so
 * the framework calls it directly when it parses field input.
 */
using System;
using Foundation;

namespace Client
{
	[Register("DigitStringFormatter")]
	public class DigitStringFormatter : NSFormatter
	{
		public DigitStringFormatter()
		{
			
		}
		
		public DigitStringFormatter(NSCoder coder) : base(coder)
		{
		}

		public DigitStringFormatter(NSObjectFlag t) : base(t)
		{
		}

		public DigitStringFormatter(IntPtr handle) : base(handle)
		{
		}

		public override string EditingStringFor(NSObject value)
		{
			return value == null ? string.Empty : value.ToString();
		}

		public override string StringFor(NSObject value)
		{
			return value == null ? string.Empty : value.ToString();
		}

		/// <summary>
		/// Null counts as digits, and so does an empty string, because the loop finds no offending
		/// character.
		/// </summary>
		private bool IsStringADigit(string str)
		{
			if (str == null)
			{
				return true;
			}

			foreach (var c in str)
			{
				if (c < '0' || c > '9')
				{
					return false;
				}
			}
			return true;
		}



		[Export("getObjectValue:forString:errorDescription:")]
		bool GetObjectValue(IntPtr ptr, string aString, IntPtr error)
		{

			string errorString = null;
			NSString subtitutedString = null;
			bool returnValue = true;

			if (!IsStringADigit(aString))
			{
				errorString = $"{aString} is not a valid Digit";
				returnValue = false;
			}
			else
			{
				subtitutedString = (NSString) aString;
			}
			

			// On success the NSString handle is written into the caller's object slot; on failure
			// that slot is left untouched.
			if (subtitutedString != null)
			{
				System.Runtime.InteropServices.Marshal.WriteIntPtr(ptr, subtitutedString.Handle);
			}



			// The caller may pass a zero error pointer when it wants no description, so the
			// pointer is checked before anything is written.
			if (error != IntPtr.Zero)
			{
				if (!string.IsNullOrEmpty(errorString))
				{
					var d = new Foundation.NSString(errorString);
					System.Runtime.InteropServices.Marshal.WriteIntPtr(error, d.Handle);
				}
			}

			return returnValue;
		}
	}
}

using Foundation;

namespace Client
{
	/// <summary>
	/// Bound to "hidden" with a list's @count: hides the control unless the list holds more than
	/// one item (the data source list's remove button, since the last data source stays).
	/// </summary>
	[Register("MultipleCountValueTransformer")]
	public class MultipleCountValueTransformer : NSValueTransformer
	{
		public MultipleCountValueTransformer()
		{
		}

		/// <summary>
		/// True for a count of zero or one, and for null or non-number inputs.
		/// </summary>
		public override NSObject TransformedValue(NSObject value)
		{
			var number = value as NSNumber;
			if (number != null)
			{
				return new NSNumber(number.Int32Value <= 1);
			}

			return new NSNumber(true);
		}
	}
}

using Client;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// Typed options of a Cocoa binding: ToDictionary gives the options dictionary of
	/// NSObject.Bind, holding only the options that were set.
	/// </summary>
	public class BindingOptions
	{
		public bool ContinuouslyUpdatesValue { get; set; }
		public string NullPlaceholder { get; set; }
		public NSValueTransformer ValueTransformer { get; set; }
		public string ValueTransformerName { get; set; }

		/// <summary>
		/// The options of a plain value binding: none is set.
		/// </summary>
		public static BindingOptions ValueBinding => new BindingOptions();

		public NSDictionary ToDictionary()
		{
			var options = new NSMutableDictionary();
			if (ContinuouslyUpdatesValue)
			{
				options[AppkitConstants.NSContinuouslyUpdatesValueBindingOption] = NSNumber.FromBoolean(true);
			}
			if (NullPlaceholder != null)
			{
				options[AppkitConstants.NSNullPlaceholderBindingOption] = new NSString(NullPlaceholder);
			}
			if (ValueTransformer != null)
			{
				options[AppkitConstants.NSValueTransformerBindingOption] = ValueTransformer;
			}
			if (ValueTransformerName != null)
			{
				options[AppkitConstants.NSValueTransformerNameBindingOption] = new NSString(ValueTransformerName);
			}
			return options;
		}
	}
}

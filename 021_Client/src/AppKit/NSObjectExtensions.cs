using Client;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// Cocoa bindings with typed options: a BindingOptions becomes the options dictionary of
	/// NSObject.Bind, holding only the options that were set.
	/// </summary>
	public static class NSObjectExtensions
	{
		public const string ENABLED_KEY = "enabled";
		public const string HIDDEN_KEY = "hidden";
		public const string NSValueBindingKey = "value";

		public static class BindingNames
		{
			public const string Enabled = "enabled";
			public const string SelectedTag = "selectedTag";
			public const string Title = "title";
		}

		public class BindingOptions
		{
			public bool ContinuouslyUpdatesValue { get; set; }
			public string NullPlaceholder { get; set; }
			public NSValueTransformer ValueTransformer { get; set; }
			public string ValueTransformerName { get; set; }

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

		public static void Bind(this NSObject target, string binding, NSObject observable, string keyPath, BindingOptions options)
		{
			target.Bind(new NSString(binding), observable, keyPath, options?.ToDictionary());
		}

		public static void Bind(this NSObject target, NSString binding, NSObject observable, NSString keyPath, BindingOptions options)
		{
			target.Bind(binding, observable, (string)keyPath, options?.ToDictionary());
		}
	}
}

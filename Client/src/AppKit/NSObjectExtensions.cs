using Client;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// Cocoa bindings with typed options: a BindingOptions becomes the options dictionary of
	/// NSObject.Bind.
	/// </summary>
	public static class NSObjectExtensions
	{
		public const string ENABLED_KEY = "enabled";
		public const string HIDDEN_KEY = "hidden";
		public const string NSValueBindingKey = "value";
		public const string ValueBinding = "value";
		public const string ContentBinding = "content";

		public static class BindingNames
		{
			public const string Enabled = "enabled";
			public const string SelectedTag = "selectedTag";
			public const string Title = "title";
		}

		/// <summary>
		/// The options under the name some views use; the same as AppKit.BindingOptions.
		/// </summary>
		public class BindingOptions : AppKit.BindingOptions
		{
		}

		/// <summary>
		/// A binding with no options.
		/// </summary>
		public static void Bind(this NSObject target, string binding, NSObject observable, string keyPath)
		{
			target.Bind(new NSString(binding), observable, keyPath, (NSDictionary)null);
		}

		public static void Bind(this NSObject target, string binding, NSObject observable, string keyPath, AppKit.BindingOptions options)
		{
			target.Bind(new NSString(binding), observable, keyPath, options?.ToDictionary());
		}

		public static void Bind(this NSObject target, NSString binding, NSObject observable, string keyPath, AppKit.BindingOptions options)
		{
			target.Bind(binding, observable, keyPath, options?.ToDictionary());
		}

		public static void Bind(this NSObject target, NSString binding, NSObject observable, NSString keyPath, AppKit.BindingOptions options)
		{
			target.Bind(binding, observable, (string)keyPath, options?.ToDictionary());
		}
	}
}

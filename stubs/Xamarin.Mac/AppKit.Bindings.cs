// Stand-in for macOS's AppKit framework: the binding names and binding options the macOS code names by constant.
using Foundation;

namespace AppKit
{
	public static class NSBindingNameKeyForConstant
	{
		public const string ObjectValue = "objectValue";
		public const string ValueProperty = "value";
	}

	public static class NSTextFieldBindingNameKeyForConstant
	{
		public const string ValueProperty = "value";
	}

	public static class NSBindingOption
	{
		public static readonly NSString ContinuouslyUpdatesValue = new NSString("NSContinuouslyUpdatesValue");
	}
}

using Foundation;

namespace Client
{
	/// <summary>
	/// AppKit's binding, option, transformer, attribute and image names, under the names the views
	/// use.
	/// </summary>
	public static class AppkitConstants
	{
		#region Bindings

		public const string Enabled = "enabled";
		public const string Hidden = "hidden";
		public const string Value = "value";
		public const string ValueKey = "value";
		public const string NSValue = "value";
		public const string NSEnabled = "enabled";
		public const string NSHidden = "hidden";
		public const string StringValue = "stringValue";
		public const string ContentValues = "contentValues";
		public const string SelectedValue = "selectedValue";
		public const string SelectedObject = "selectedObject";
		public const string EnabledBinding = "enabled";
		public const string EnabledBindingName = "enabled";
		public const string EnableBindingName = "enabled";
		public const string ValueBindingName = "value";
		public const string BindingHidden = "hidden";
		public const string CanRemove = "canRemove";
		public const string AllowsMultipleSelection = "allowsMultipleSelection";

		public static readonly NSString NSValueBinding = new NSString("value");
		public static readonly NSString NSEnabledBinding = new NSString("enabled");
		public static readonly NSString NSEditableBinding = new NSString("editable");

		#endregion

		#region Binding options

		public static readonly NSString NSContinuouslyUpdatesValueBindingOption = new NSString("NSContinuouslyUpdatesValue");
		public static readonly NSString NSValueTransformerBindingOption = new NSString("NSValueTransformer");
		public static readonly NSString NSValueTransformerNameBindingOption = new NSString("NSValueTransformerName");
		public static readonly NSString NSNullPlaceholderBindingOption = new NSString("NSNullPlaceholder");
		public static readonly NSString NSNoSelectionPlaceholderBindingOption = new NSString("NSNoSelectionPlaceholder");
		public static readonly NSString NSConditionallySetsEditableBindingOption = new NSString("NSConditionallySetsEditable");
		public static readonly NSString NSObservedObjectKey = new NSString("NSObservedObject");
		public static readonly NSString NSObservedKeyPathKey = new NSString("NSObservedKeyPath");
		public static readonly NSString NSKeyValueChangeNewKey = new NSString("new");

		#endregion

		#region Value transformers

		public static readonly NSString NSNegateBooleanTransformerName = new NSString("NSNegateBoolean");
		public static readonly NSString NSIsNotNilTransformerName = new NSString("NSIsNotNil");

		#endregion

		#region Text attributes

		public static readonly NSString NSFontAttributeName = new NSString("NSFont");
		public static readonly NSString NSForegroundColorAttributeName = new NSString("NSColor");
		public static readonly NSString NSParagraphStyleAttributeName = new NSString("NSParagraphStyle");
		public static readonly NSString NSUnderlineStyleAttributeName = new NSString("NSUnderline");
		public static readonly NSString NSKernAttributeName = new NSString("NSKern");

		#endregion

		#region Images and toolbar items

		public const string NSImageNameComputer = "NSComputer";
		public const string NSImageNamePreferencesGeneral = "NSPreferencesGeneral";
		public const string NSImageNameNetwork = "NSNetwork";
		public const string NSToolbarFlexibleSpaceItemIdentifier = "NSToolbarFlexibleSpaceItem";
		public const string NSToolbarSpaceItemIdentifier = "NSToolbarSpaceItem";

		#endregion
	}
}

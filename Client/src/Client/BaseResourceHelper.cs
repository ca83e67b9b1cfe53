using System.Globalization;
using System.Resources;
using Foundation;

namespace Client
{
	/// <summary>
	/// Makes the strings of a resource class readable by key-value coding: the key is the resource
	/// name, the value its text in the subclass's culture (null when the name is unknown).
	/// </summary>
	public abstract class BaseResourceHelper : NSObject
	{
		public abstract CultureInfo Culture { get; }
		public abstract ResourceManager ResourceManager { get; }

		public override NSObject ValueForKey(NSString key)
		{
			var value = ResourceManager.GetString(key.ToString(), Culture);
			return value == null ? null : new NSString(value);
		}
	}
}

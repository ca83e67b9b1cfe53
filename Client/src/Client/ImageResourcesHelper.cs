/*
 * Exposes the static Image properties of ImageResources as NSImage values through key-value
 * coding, so the UI can look up images by property name. The constructor collects those properties
 * into a name-keyed map once. The shared instance is created on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppKit;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
	public class ImageResourcesHelper : NSObject
	{
		private static ImageResourcesHelper _sharedHelper;

		public static ImageResourcesHelper SharedHelper
		{
			get
			{
				return _sharedHelper ?? (_sharedHelper = new ImageResourcesHelper());
			}
		}

		private Type _type;
		Dictionary<string, PropertyInfo> allProperties;
		private ImageResourcesHelper()
		{
			_type = typeof (ImageResources);
			
			allProperties = _type.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
				.Where(c => c.PropertyType == typeof (Image))
				.ToDictionary(c => c.Name, c => c);
			
		}

		/// <summary>
		/// Answers true for every selector, whether or not a method exists for it.
		/// </summary>
		public override bool RespondsToSelector(ObjCRuntime.Selector sel)
		{
			return true;
		}

		public override NSObject ValueForUndefinedKey(NSString key)
		{
			// The error message appears only on development computers. In every case the key
			// string itself is returned in place of a value.
			if (SystemService.IsDevelopmentComputer)
			{
				UIService.ShowErrorMessage("ImageResourcesHelper is missing " + _type.Name + " . " + (string)key, false);
			}

			return key;
		}
		
		public override NSObject ValueForKey(NSString key)
		{
			PropertyInfo info;
			// Each read goes through reflection. Image is converted to NSImage.
			if (allProperties.TryGetValue(key.ToString(), out info))
				return (info.GetValue(_type) as Image).ToNSImage();

			// An unknown name reports an error on development computers and then returns null.
			if (SystemService.IsDevelopmentComputer)
			{
				UIService.ShowErrorMessage("ImageResourcesHelper is missing " + _type.Name + " . " + (string)key, false);
			}


			return null;
		}
	}
}

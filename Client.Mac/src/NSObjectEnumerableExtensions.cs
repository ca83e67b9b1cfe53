using System.Collections.Generic;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Rows handed to an array controller's content.
	/// </summary>
	public static class NSObjectEnumerableExtensions
	{
		public static NSMutableArray ToNSMutableArray<T>(this IEnumerable<T> items) where T : NSObject
		{
			var array = new NSMutableArray();
			foreach (var item in items)
			{
				array.Add(item);
			}

			return array;
		}
	}
}

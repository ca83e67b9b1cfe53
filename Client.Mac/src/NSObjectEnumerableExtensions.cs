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
			var result = new NSMutableArray();
			foreach (var item in items)
			{
				result.Add(item);
			}

			return result;
		}
	}
}

using System.Linq;

namespace Foundation
{
	/// <summary>
	/// Managed copies of arrays, and key-value compliant changes of an array that an object
	/// exposes under a key: its observers hear the insertion or removal at the indexes it touched.
	/// </summary>
	public static class NSArrayExtensions
	{
		public static T[] ToManagedArray<T>(this NSArray array) where T : class, INativeObject
		{
			return array?.OfType<T>().ToArray();
		}

		public static NSObject[] ToManagedArray(this NSArray array)
		{
			return array?.ToArray();
		}

		/// <summary>
		/// Appends value to the array that owner exposes as key and answers its index.
		/// </summary>
		public static nint InsertObject(this NSMutableArray array, string key, NSObject owner, NSObject value)
		{
			var index = (nint)array.Count;
			var indexes = NSIndexSet.FromIndex(index);
			owner.WillChange(NSKeyValueChange.Insertion, indexes, new NSString(key));
			array.Add(value);
			owner.DidChange(NSKeyValueChange.Insertion, indexes, new NSString(key));
			return index;
		}

		public static void InsertObjects(this NSMutableArray array, string key, NSObject owner, NSObject[] values)
		{
			var indexes = NSIndexSet.FromNSRange(new NSRange((nint)array.Count, values.Length));
			owner.WillChange(NSKeyValueChange.Insertion, indexes, new NSString(key));
			foreach (var value in values)
			{
				array.Add(value);
			}
			owner.DidChange(NSKeyValueChange.Insertion, indexes, new NSString(key));
		}

		public static void RemoveAllObjects(this NSMutableArray array, string key, NSObject owner)
		{
			var indexes = NSIndexSet.FromNSRange(new NSRange(0, (nint)array.Count));
			owner.WillChange(NSKeyValueChange.Removal, indexes, new NSString(key));
			array.RemoveAllObjects();
			owner.DidChange(NSKeyValueChange.Removal, indexes, new NSString(key));
		}
	}
}

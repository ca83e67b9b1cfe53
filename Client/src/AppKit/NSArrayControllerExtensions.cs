using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// List operations on an array controller's content.
	/// </summary>
	public static class NSArrayControllerExtensions
	{
		extension(NSArrayController controller)
		{
			/// <summary>
			/// How many objects are selected; a key the views bind to.
			/// </summary>
			public nuint SelectionCount => (nuint)controller.SelectedObjects.Length;
		}

		/// <summary>
		/// Removes every object, shown or filtered out.
		/// </summary>
		public static void Clear(this NSArrayController controller)
		{
			if (controller.Content is NSArray content && content.Count > 0)
			{
				controller.Remove(NSIndexSet.FromNSRange(new NSRange(0, (nint)content.Count)));
			}
		}

		/// <summary>
		/// The number of objects shown.
		/// </summary>
		public static nuint GetCount(this NSArrayController controller)
		{
			return (nuint)controller.ArrangedObjects().Length;
		}

		public static void AddRange(this NSArrayController controller, IEnumerable<NSObject> objects)
		{
			controller.AddObjects(NSArray.FromNSObjects(objects.ToArray()));
		}
	}
}

/*
 * A toolbar that, on each validation pass, raises NeedsUpdate and then asks the target of every
 * visible item to run its "validate" method with that item as argument.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Client
{
	public class SimpleToolbar : NSToolbar
	{
		
		public delegate void NeedsUpdateHandler();
		public event NeedsUpdateHandler NeedsUpdate;
		
		
		private Selector _selectorWillValidateItem = new Selector("validate");
		
		public SimpleToolbar(IntPtr handle) : base(handle)
		{
		}

		public SimpleToolbar(string identifier) : base(identifier)
		{
		}

		public SimpleToolbar(NSObjectFlag t) : base(t)
		{
		}

		public override void ValidateVisibleItems()
		{
			// When the item list is missing or empty, both the event and the per-item calls are
			// skipped.
			if (VisibleItems == null || VisibleItems.Length == 0)
			{
				return;
			}
			

			
			if (NeedsUpdate != null )
			{
				NeedsUpdate();
			}
			
			foreach (var item in VisibleItems)
			{
				if (item != null && item.Target != null)
				{
					if (item.Target.RespondsToSelector(_selectorWillValidateItem))
					{
						// Passing true for waitUntilDone makes each validate call finish on the
						// current thread before the loop moves on.
						item.Target.PerformSelector(_selectorWillValidateItem, NSThread.Current, item, true);
					}
					
				}
			}
		}

	}
}

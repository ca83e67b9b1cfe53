using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;

namespace Daldevel.FreeRDP
{
	/// <summary>
	/// The MRDPViewController delegate protocol, as MRDPViewController.Delegate reads it back from
	/// WeakDelegate.
	/// </summary>
	[Register ("MRDPViewControllerDelegate", false)]
	[Model]
	public class MRDPViewControllerDelegate : NSObject
	{
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected MRDPViewControllerDelegate (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = false;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal MRDPViewControllerDelegate (IntPtr handle) : base (handle)
		{
			IsDirectBinding = false;
		}
	}
}

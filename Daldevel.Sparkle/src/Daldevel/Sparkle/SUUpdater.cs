using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;

#nullable enable

namespace Daldevel.Sparkle {
	/// <summary>
	/// Binds the native SUUpdater class: the shared updater, its feed URL, its delegate and the
	/// user-initiated update check.
	/// </summary>
	[Register ("SUUpdater", true)]
	public class SUUpdater : NSObject {

		static readonly IntPtr class_ptr = Class.GetHandle ("SUUpdater");
		static readonly IntPtr selSharedUpdaterHandle = Selector.GetHandle ("sharedUpdater");
		static readonly IntPtr selFeedURLHandle = Selector.GetHandle ("feedURL");
		static readonly IntPtr selSetFeedURL_Handle = Selector.GetHandle ("setFeedURL:");
		static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle ("setDelegate:");
		static readonly IntPtr selCheckForUpdates_Handle = Selector.GetHandle ("checkForUpdates:");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUUpdater (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = true;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUUpdater (IntPtr handle) : base (handle)
		{
			IsDirectBinding = true;
		}

		/// <summary>
		/// Class method, so the message goes to class_ptr.
		/// </summary>
		public static SUUpdater SharedUpdater {
			[Export ("sharedUpdater")]
			get {
				var handle = API.Messaging.IntPtr_objc_msgSend (class_ptr, selSharedUpdaterHandle);
				return Runtime.GetNSObject<SUUpdater> (handle) ?? new SUUpdater (handle);
			}
		}

		public virtual NSUrl? FeedURL {
			[Export ("feedURL")]
			get {
				IntPtr ret = IsDirectBinding
					? API.Messaging.IntPtr_objc_msgSend (this.Handle, selFeedURLHandle)
					: API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFeedURLHandle);
				return Runtime.GetNSObject<NSUrl> (ret);
			}
			[Export ("setFeedURL:")]
			set {
				IntPtr arg = value == null ? IntPtr.Zero : value.Handle;
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetFeedURL_Handle, arg);
				} else {
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetFeedURL_Handle, arg);
				}
			}
		}

		/// <summary>
		/// The delegate receives the updater's callbacks through the selectors it exports, such as
		/// updater:didFinishLoadingAppcast:.
		/// </summary>
		[Export ("setDelegate:")]
		public virtual void SetDelegate (NSObject? updaterDelegate)
		{
			IntPtr arg = updaterDelegate == null ? IntPtr.Zero : updaterDelegate.Handle;
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, arg);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, arg);
			}
		}

		[Export ("checkForUpdates:")]
		public virtual void CheckForUpdates (NSObject? sender)
		{
			IntPtr arg = sender == null ? IntPtr.Zero : sender.Handle;
			if (IsDirectBinding) {
				API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selCheckForUpdates_Handle, arg);
			} else {
				API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selCheckForUpdates_Handle, arg);
			}
		}
	} /* class SUUpdater */
}

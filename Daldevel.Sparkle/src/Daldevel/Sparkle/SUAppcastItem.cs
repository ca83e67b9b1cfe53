/*
 * Wraps the Objective-C class SUAppcastItem, the element type of SUAppcast.Items, as managed
 * read-only properties plus one settable FileURL. Each accessor sends a statically cached selector
 * through API.Messaging. The send goes to Handle when the object's exact type is SUAppcastItem,
 * and to SuperHandle for any subclass. Results are converted by shape: strings go through
 * NSString.FromHandle, URLs and dictionaries through Runtime.GetNSObject, and contentLength comes
 * back as a raw unsigned 64-bit value.
 */
using System;
using System.ComponentModel;
using System.Runtime.Versioning;
using Foundation;
using ObjCRuntime;

#nullable enable

namespace Daldevel.Sparkle {
	/// <summary>
	/// Maps this managed type onto the Objective-C class named SUAppcastItem.
	/// </summary>
	[Register ("SUAppcastItem", true)]
	public class SUAppcastItem : NSObject {

		/// <summary>
		/// Same init sequence as SUAppcast: the base constructor does not send init, this one does,
		/// and InitializeHandle adopts whatever pointer init returns.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public SUAppcastItem () : base (NSObjectFlag.Empty)
		{
			// True only for this exact type, so subclasses take the SuperHandle branch.
			IsDirectBinding = GetType () == typeof (SUAppcastItem);

			if (IsDirectBinding) {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUAppcastItem (NSObjectFlag t) : base (t)
		{
			// This differs from SUAppcast, which compares assemblies. Here even a subclass
			// declared in this same assembly takes the super path.
			IsDirectBinding = GetType () == typeof (SUAppcastItem);
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public SUAppcastItem (IntPtr handle) : base (handle)
		{
			// Wraps an existing native handle and sends no message.
			IsDirectBinding = GetType () == typeof (SUAppcastItem);
		}

		static readonly IntPtr selContentLengthHandle = Selector.GetHandle ("contentLength");
		/// <summary>
		/// Read through the UInt64 entry point and returned without conversion. For example, a
		/// native value of 1048576 arrives as 1048576UL.
		/// </summary>
		public virtual ulong ContentLength {
			[Export ("contentLength")]
			get {
				if (IsDirectBinding) {
					return API.Messaging.UInt64_objc_msgSend (this.Handle, selContentLengthHandle);
				} else {
					return API.Messaging.UInt64_objc_msgSendSuper (this.SuperHandle, selContentLengthHandle);
				}
			}
		}

		static readonly IntPtr selDateStringHandle = Selector.GetHandle ("dateString");
		public virtual string DateString {
			[Export ("dateString")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selDateStringHandle))!;
				} else {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDateStringHandle))!;
				}
			}
		}

		static readonly IntPtr selDeltaUpdatesHandle = Selector.GetHandle ("deltaUpdates");
		/// <summary>
		/// Runtime.GetNSObject yields a managed NSDictionary for the returned handle. The keys and
		/// values stay Foundation objects and are not converted.
		/// </summary>
		public virtual NSDictionary? DeltaUpdates {
			[Export ("deltaUpdates")]
			get {
				NSDictionary? ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSDictionary> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selDeltaUpdatesHandle));
				} else {
					ret = Runtime.GetNSObject<NSDictionary> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDeltaUpdatesHandle));
				}
				return ret;
			}
		}

		static readonly IntPtr selDisplayVersionStringHandle = Selector.GetHandle ("displayVersionString");
		public virtual string DisplayVersionString {
			[Export ("displayVersionString")]
			get {
				if (IsDirectBinding) {
					// As with every string getter here, the ! is only a compile-time assertion. A
					// nil result is not caught at this point.
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selDisplayVersionStringHandle))!;
				} else {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDisplayVersionStringHandle))!;
				}
			}
		}

		static readonly IntPtr selFileURLHandle = Selector.GetHandle ("fileURL");
		static readonly IntPtr selSetFileURL_Handle = Selector.GetHandle ("setFileURL:");
		/// <summary>
		/// The update's download; null when the appcast item names none.
		/// </summary>
		public virtual NSUrl? FileURL {
			[Export ("fileURL")]
			get {
				// The conditional expression applies the same Handle or SuperHandle rule as the
				// if/else blocks elsewhere in this class.
				IntPtr ret = IsDirectBinding
					? API.Messaging.IntPtr_objc_msgSend (this.Handle, selFileURLHandle)
					: API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFileURLHandle);
				return Runtime.GetNSObject<NSUrl> (ret);
			}
			[Export ("setFileURL:")]
			set {
				// A null value becomes IntPtr.Zero, so the native property is set to nil. The
				// NSUrl is already a native object, so nothing is created before the send or
				// released after it.
				IntPtr arg = value == null ? IntPtr.Zero : value.Handle;
				if (IsDirectBinding) {
					API.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetFileURL_Handle, arg);
				} else {
					API.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetFileURL_Handle, arg);
				}
			}
		}

		static readonly IntPtr selInfoURLHandle = Selector.GetHandle ("infoURL");
		public virtual NSUrl? InfoURL {
			[Export ("infoURL")]
			get {
				NSUrl? ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSUrl> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selInfoURLHandle));
				} else {
					ret = Runtime.GetNSObject<NSUrl> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selInfoURLHandle));
				}
				return ret;
			}
		}

		static readonly IntPtr selItemDescriptionHandle = Selector.GetHandle ("itemDescription");
		public virtual string ItemDescription {
			[Export ("itemDescription")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selItemDescriptionHandle))!;
				} else {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selItemDescriptionHandle))!;
				}
			}
		}

		static readonly IntPtr selMaximumSystemVersionHandle = Selector.GetHandle ("maximumSystemVersion");
		public virtual string MaximumSystemVersion {
			[Export ("maximumSystemVersion")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selMaximumSystemVersionHandle))!;
				} else {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMaximumSystemVersionHandle))!;
				}
			}
		}

		static readonly IntPtr selMinimumSystemVersionHandle = Selector.GetHandle ("minimumSystemVersion");
		public virtual string MinimumSystemVersion {
			[Export ("minimumSystemVersion")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selMinimumSystemVersionHandle))!;
				} else {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMinimumSystemVersionHandle))!;
				}
			}
		}

		static readonly IntPtr selPropertiesDictionaryHandle = Selector.GetHandle ("propertiesDictionary");
		/// <summary>
		/// Getter follows the same pattern as DeltaUpdates; its result is also wrapped by
		/// Runtime.GetNSObject.
		/// </summary>
		public virtual NSDictionary? PropertiesDictionary {
			[Export ("propertiesDictionary")]
			get {
				NSDictionary? ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSDictionary> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selPropertiesDictionaryHandle));
				} else {
					ret = Runtime.GetNSObject<NSDictionary> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPropertiesDictionaryHandle));
				}

				return ret;
			}
		}

		static readonly IntPtr selReleaseNotesURLHandle = Selector.GetHandle ("releaseNotesURL");
		public virtual NSUrl? ReleaseNotesURL {
			[Export ("releaseNotesURL")]
			get {
				NSUrl? ret;
				if (IsDirectBinding) {
					// Getter follows the same pattern as InfoURL.
					ret = Runtime.GetNSObject<NSUrl> (API.Messaging.IntPtr_objc_msgSend (this.Handle, selReleaseNotesURLHandle));
				} else {
					ret = Runtime.GetNSObject<NSUrl> (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selReleaseNotesURLHandle));
				}
				return ret;
			}
		}

		static readonly IntPtr selTitleHandle = Selector.GetHandle ("title");
		public virtual string Title {
			[Export ("title")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selTitleHandle))!;
				} else {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selTitleHandle))!;
				}
			}
		}

		static readonly IntPtr selVersionStringHandle = Selector.GetHandle ("versionString");
		public virtual string VersionString {
			[Export ("versionString")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSend (this.Handle, selVersionStringHandle))!;
				} else {
					return NSString.FromHandle (API.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selVersionStringHandle))!;
				}
			}
		}

		/// <summary>
		/// Native class handle, looked up by the name SUAppcastItem.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("SUAppcastItem");
	} /* class SUAppcastItem */
}

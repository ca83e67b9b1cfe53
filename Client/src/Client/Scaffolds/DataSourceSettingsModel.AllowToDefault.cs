/*
 * Exposes settings held by the object in c638285fe64dc17bf089f4eceb826d2cb as properties that
 * Cocoa key-value coding and bindings can read and write. Each getter reads the matching member of
 * that object, and returns a default when the field is null: false for bools, 0 for ints, null for
 * strings. Each setter first checks whether the value differs. Only then does it send the change
 * to observers in a fixed order: WillChangeValue, the assignment, DidChangeValue, and then
 * OnPropertyChanged with the C# property name. Every property repeats this same pattern, so a
 * change to one usually belongs in all of them.
 */
using Foundation;
using Client.Supervisors;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class DataSourceSettingsModel : NSObject
    {
		/// <summary>
		/// Export registers the property with the Objective-C runtime under the key
		/// allowOfflineMode. That string is what key-value coding and bindings use. The
		/// WillChangeValue and DidChangeValue calls in the setter must pass exactly the same key,
		/// or observers of this key are never told of the change.
		/// </summary>
		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			// When the field is null the getter answers false instead of throwing, so a control
			// bound here shows unchecked until the object is present.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowOfflineMode ?? false; }
			set { 
				// The equality guard makes a repeated assignment a no-op. For example, setting
				// true while the stored value is already true skips the store and all three
				// notifications.
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowOfflineMode != value)
				{
					// WillChangeValue runs before the store so observers can still read the old
					// value. DidChangeValue runs after it, when the new value is in place.
					// Swapping or dropping either call breaks that pairing.
					this.WillChangeValue("allowOfflineMode");
					c638285fe64dc17bf089f4eceb826d2cb.AllowOfflineMode = value;
					this.DidChangeValue("allowOfflineMode");

					// This second notification uses the C# name, not the exported key. Renaming
					// the property therefore means updating the Export string, both key-value
					// calls and this argument together.
					this.OnPropertyChanged("AllowOfflineMode");
				}
			}
		}
		[Export("allowRevealPassword")]
		public bool AllowRevealPassword
		{
			// Same null fallback as the other bool getters: a missing object reads as false.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowRevealPassword ?? false; }
			set { 
				// A value equal to the stored one produces no notifications at all.
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowRevealPassword != value)
				{
					this.WillChangeValue("allowRevealPassword");
					c638285fe64dc17bf089f4eceb826d2cb.AllowRevealPassword = value;
					this.DidChangeValue("allowRevealPassword");

					this.OnPropertyChanged("AllowRevealPassword");
				}
			}
		}
		[Export("allowRightsPropagationByRole")]
		public bool AllowRightsPropagationByRole
		{
			// Reads false both when the stored flag is false and when the field is null. Callers
			// cannot tell those two cases apart.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowRightsPropagationByRole ?? false; }
			set { 
				// Only a real change from false to true, or from true to false, reaches the
				// notification calls below.
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowRightsPropagationByRole != value)
				{
					this.WillChangeValue("allowRightsPropagationByRole");
					c638285fe64dc17bf089f4eceb826d2cb.AllowRightsPropagationByRole = value;
					this.DidChangeValue("allowRightsPropagationByRole");

					this.OnPropertyChanged("AllowRightsPropagationByRole");
				}
			}
		}
		[Export("allowSendKeyPassword")]
		public bool AllowSendKeyPassword
		{
			// Null field yields false, matching every other bool property here.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowSendKeyPassword ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowSendKeyPassword != value)
				{
					// The key passed here is the lower-camel form of the property name and must
					// stay identical to the Export string above.
					this.WillChangeValue("allowSendKeyPassword");
					c638285fe64dc17bf089f4eceb826d2cb.AllowSendKeyPassword = value;
					this.DidChangeValue("allowSendKeyPassword");

					this.OnPropertyChanged("AllowSendKeyPassword");
				}
			}
		}
		[Export("allowSharedPasswordTemplates")]
		public bool AllowSharedPasswordTemplates
		{
			// Falls back to false when there is no object to read from.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowSharedPasswordTemplates ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowSharedPasswordTemplates != value)
				{
					this.WillChangeValue("allowSharedPasswordTemplates");
					c638285fe64dc17bf089f4eceb826d2cb.AllowSharedPasswordTemplates = value;
					this.DidChangeValue("allowSharedPasswordTemplates");

					this.OnPropertyChanged("AllowSharedPasswordTemplates");
				}
			}
		}
		[Export("allowSharedTemplates")]
		public bool AllowSharedTemplates
		{
			// Falls back to false when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowSharedTemplates ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowSharedTemplates != value)
				{
					this.WillChangeValue("allowSharedTemplates");
					c638285fe64dc17bf089f4eceb826d2cb.AllowSharedTemplates = value;
					this.DidChangeValue("allowSharedTemplates");

					this.OnPropertyChanged("AllowSharedTemplates");
				}
			}
		}
		[Export("allowShortcuts")]
		public bool AllowShortcuts
		{
			// Falls back to false when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowShortcuts ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowShortcuts != value)
				{
					this.WillChangeValue("allowShortcuts");
					c638285fe64dc17bf089f4eceb826d2cb.AllowShortcuts = value;
					this.DidChangeValue("allowShortcuts");

					this.OnPropertyChanged("AllowShortcuts");
				}
			}
		}
		[Export("allowUserSpecificSettings")]
		public bool AllowUserSpecificSettings
		{
			// Falls back to false when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowUserSpecificSettings ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowUserSpecificSettings != value)
				{
					this.WillChangeValue("allowUserSpecificSettings");
					c638285fe64dc17bf089f4eceb826d2cb.AllowUserSpecificSettings = value;
					this.DidChangeValue("allowUserSpecificSettings");

					this.OnPropertyChanged("AllowUserSpecificSettings");
				}
			}
		}
		[Export("allowVirtualGroups")]
		public bool AllowVirtualGroups
		{
			// Falls back to false when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AllowVirtualGroups ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.AllowVirtualGroups != value)
				{
					this.WillChangeValue("allowVirtualGroups");
					c638285fe64dc17bf089f4eceb826d2cb.AllowVirtualGroups = value;
					this.DidChangeValue("allowVirtualGroups");

					this.OnPropertyChanged("AllowVirtualGroups");
				}
			}
		}
		/// <summary>
		/// Integer settings follow the same pattern as the bools, with 0 as the fallback instead of
		/// false.
		/// </summary>
		[Export("autoCheckInAfter")]
		public int AutoCheckInAfter
		{
			// A missing object reads as 0, so a stored 0 and a null field look the same to
			// callers.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AutoCheckInAfter ?? 0; }
			set { 
				// Integer comparison: assigning 0 when 0 is stored sends nothing, while assigning
				// 5 over 0 stores the value and notifies.
				if (c638285fe64dc17bf089f4eceb826d2cb.AutoCheckInAfter != value)
				{
					this.WillChangeValue("autoCheckInAfter");
					c638285fe64dc17bf089f4eceb826d2cb.AutoCheckInAfter = value;
					this.DidChangeValue("autoCheckInAfter");

					this.OnPropertyChanged("AutoCheckInAfter");
				}
			}
		}
		[Export("autoLockTimeOut")]
		public int AutoLockTimeOut
		{
			// Returns 0 when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AutoLockTimeOut ?? 0; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.AutoLockTimeOut != value)
				{
					this.WillChangeValue("autoLockTimeOut");
					c638285fe64dc17bf089f4eceb826d2cb.AutoLockTimeOut = value;
					this.DidChangeValue("autoLockTimeOut");

					this.OnPropertyChanged("AutoLockTimeOut");
				}
			}
		}
		[Export("automaticallyCloseSessionAfter")]
		public int AutomaticallyCloseSessionAfter
		{
			// Returns 0 when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.AutomaticallyCloseSessionAfter ?? 0; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.AutomaticallyCloseSessionAfter != value)
				{
					this.WillChangeValue("automaticallyCloseSessionAfter");
					c638285fe64dc17bf089f4eceb826d2cb.AutomaticallyCloseSessionAfter = value;
					this.DidChangeValue("automaticallyCloseSessionAfter");

					this.OnPropertyChanged("AutomaticallyCloseSessionAfter");
				}
			}
		}
		[Export("checkMaximalVersion")]
		public bool CheckMaximalVersion
		{
			// Returns false when the field is null. The Linux and Mac variants below follow the
			// same pattern under their own keys.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CheckMaximalVersion ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CheckMaximalVersion != value)
				{
					this.WillChangeValue("checkMaximalVersion");
					c638285fe64dc17bf089f4eceb826d2cb.CheckMaximalVersion = value;
					this.DidChangeValue("checkMaximalVersion");

					this.OnPropertyChanged("CheckMaximalVersion");
				}
			}
		}
		[Export("checkMaximalVersionLinux")]
		public bool CheckMaximalVersionLinux
		{
			// Independent flag with its own key, so its observers are notified separately from the
			// plain CheckMaximalVersion.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CheckMaximalVersionLinux ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CheckMaximalVersionLinux != value)
				{
					this.WillChangeValue("checkMaximalVersionLinux");
					c638285fe64dc17bf089f4eceb826d2cb.CheckMaximalVersionLinux = value;
					this.DidChangeValue("checkMaximalVersionLinux");

					this.OnPropertyChanged("CheckMaximalVersionLinux");
				}
			}
		}
		[Export("checkMaximalVersionMac")]
		public bool CheckMaximalVersionMac
		{
			// Independent flag with its own key, separate from the plain and Linux variants.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CheckMaximalVersionMac ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CheckMaximalVersionMac != value)
				{
					this.WillChangeValue("checkMaximalVersionMac");
					c638285fe64dc17bf089f4eceb826d2cb.CheckMaximalVersionMac = value;
					this.DidChangeValue("checkMaximalVersionMac");

					this.OnPropertyChanged("CheckMaximalVersionMac");
				}
			}
		}
		[Export("checkMinimalVersion")]
		public bool CheckMinimalVersion
		{
			// Returns false when the field is null. The three minimal-version flags follow the
			// same pattern as the maximal ones.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CheckMinimalVersion ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CheckMinimalVersion != value)
				{
					this.WillChangeValue("checkMinimalVersion");
					c638285fe64dc17bf089f4eceb826d2cb.CheckMinimalVersion = value;
					this.DidChangeValue("checkMinimalVersion");

					this.OnPropertyChanged("CheckMinimalVersion");
				}
			}
		}
		[Export("checkMinimalVersionLinux")]
		public bool CheckMinimalVersionLinux
		{
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CheckMinimalVersionLinux ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CheckMinimalVersionLinux != value)
				{
					this.WillChangeValue("checkMinimalVersionLinux");
					c638285fe64dc17bf089f4eceb826d2cb.CheckMinimalVersionLinux = value;
					this.DidChangeValue("checkMinimalVersionLinux");

					this.OnPropertyChanged("CheckMinimalVersionLinux");
				}
			}
		}
		[Export("checkMinimalVersionMac")]
		public bool CheckMinimalVersionMac
		{
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CheckMinimalVersionMac ?? false; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CheckMinimalVersionMac != value)
				{
					this.WillChangeValue("checkMinimalVersionMac");
					c638285fe64dc17bf089f4eceb826d2cb.CheckMinimalVersionMac = value;
					this.DidChangeValue("checkMinimalVersionMac");

					this.OnPropertyChanged("CheckMinimalVersionMac");
				}
			}
		}
		[Export("commentMinimumLength")]
		public int CommentMinimumLength
		{
			// Returns 0 when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CommentMinimumLength ?? 0; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CommentMinimumLength != value)
				{
					this.WillChangeValue("commentMinimumLength");
					c638285fe64dc17bf089f4eceb826d2cb.CommentMinimumLength = value;
					this.DidChangeValue("commentMinimumLength");

					this.OnPropertyChanged("CommentMinimumLength");
				}
			}
		}
		[Export("connectionCacheID")]
		public string ConnectionCacheID
		{
			// Because ?? binds tighter than ?:, this reads as "field null gives null, otherwise
			// member or empty string". For example, a null field returns null, while a present
			// object whose ConnectionCacheID is null returns an empty string.
			get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.ConnectionCacheID ?? string.Empty; }
			set { 
				// String != compares contents. If the stored value is null and "" is assigned, the
				// strings differ, so observers are notified and "" is stored, even though the
				// getter already returned "".
				if (c638285fe64dc17bf089f4eceb826d2cb.ConnectionCacheID != value)
				{
					this.WillChangeValue("connectionCacheID");
					c638285fe64dc17bf089f4eceb826d2cb.ConnectionCacheID = value;
					this.DidChangeValue("connectionCacheID");

					this.OnPropertyChanged("ConnectionCacheID");
				}
			}
		}
		[Export("connectionUnsafePassword")]
		public string ConnectionUnsafePassword
		{
			// Same precedence as the other string getters: null only when the field itself is
			// null, otherwise an empty string stands in for a null member.
			get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.ConnectionUnsafePassword ?? string.Empty; }
			set { 
				// Equal contents, even in a different string instance, count as unchanged and send
				// no notification.
				if (c638285fe64dc17bf089f4eceb826d2cb.ConnectionUnsafePassword != value)
				{
					this.WillChangeValue("connectionUnsafePassword");
					c638285fe64dc17bf089f4eceb826d2cb.ConnectionUnsafePassword = value;
					this.DidChangeValue("connectionUnsafePassword");

					this.OnPropertyChanged("ConnectionUnsafePassword");
				}
			}
		}
		[Export("customUserPasswordMinimumLength")]
		public int CustomUserPasswordMinimumLength
		{
			// Returns 0 when the field is null. The four minimum-count properties below share this
			// fallback.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CustomUserPasswordMinimumLength ?? 0; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumLength != value)
				{
					this.WillChangeValue("customUserPasswordMinimumLength");
					c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumLength = value;
					this.DidChangeValue("customUserPasswordMinimumLength");

					this.OnPropertyChanged("CustomUserPasswordMinimumLength");
				}
			}
		}
		[Export("customUserPasswordMinimumLowercase")]
		public int CustomUserPasswordMinimumLowercase
		{
			// Returns 0 when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CustomUserPasswordMinimumLowercase ?? 0; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumLowercase != value)
				{
					this.WillChangeValue("customUserPasswordMinimumLowercase");
					c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumLowercase = value;
					this.DidChangeValue("customUserPasswordMinimumLowercase");

					this.OnPropertyChanged("CustomUserPasswordMinimumLowercase");
				}
			}
		}
		[Export("customUserPasswordMinimumNumeric")]
		public int CustomUserPasswordMinimumNumeric
		{
			// Returns 0 when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CustomUserPasswordMinimumNumeric ?? 0; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumNumeric != value)
				{
					this.WillChangeValue("customUserPasswordMinimumNumeric");
					c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumNumeric = value;
					this.DidChangeValue("customUserPasswordMinimumNumeric");

					this.OnPropertyChanged("CustomUserPasswordMinimumNumeric");
				}
			}
		}
		[Export("customUserPasswordMinimumSymbols")]
		public int CustomUserPasswordMinimumSymbols
		{
			// Returns 0 when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CustomUserPasswordMinimumSymbols ?? 0; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumSymbols != value)
				{
					this.WillChangeValue("customUserPasswordMinimumSymbols");
					c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumSymbols = value;
					this.DidChangeValue("customUserPasswordMinimumSymbols");

					this.OnPropertyChanged("CustomUserPasswordMinimumSymbols");
				}
			}
		}
		[Export("customUserPasswordMinimumUppercase")]
		public int CustomUserPasswordMinimumUppercase
		{
			// Returns 0 when the field is null.
			get { return c638285fe64dc17bf089f4eceb826d2cb?.CustomUserPasswordMinimumUppercase ?? 0; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumUppercase != value)
				{
					this.WillChangeValue("customUserPasswordMinimumUppercase");
					c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordMinimumUppercase = value;
					this.DidChangeValue("customUserPasswordMinimumUppercase");

					this.OnPropertyChanged("CustomUserPasswordMinimumUppercase");
				}
			}
		}
		[Export("customUserPasswordTemplateID")]
		public string CustomUserPasswordTemplateID
		{
			// Returns null for a missing object and an empty string for a null member, as the
			// other string properties do.
			get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordTemplateID ?? string.Empty; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordTemplateID != value)
				{
					this.WillChangeValue("customUserPasswordTemplateID");
					c638285fe64dc17bf089f4eceb826d2cb.CustomUserPasswordTemplateID = value;
					this.DidChangeValue("customUserPasswordTemplateID");

					this.OnPropertyChanged("CustomUserPasswordTemplateID");
				}
			}
		}
		/// <summary>
		/// The exported key lowers only the first letter of DBID, giving dBID. Observers must use
		/// that exact spelling, since keys are case-sensitive.
		/// </summary>
		[Export("dBID")]
		public string DBID
		{
			// Returns null when the field is null, otherwise the member or an empty string.
			get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.DBID ?? string.Empty; }
			set { 
				if (c638285fe64dc17bf089f4eceb826d2cb.DBID != value)
				{
					// Must match the Export key dBID, not the C# name DBID, which is used only by
					// OnPropertyChanged below.
					this.WillChangeValue("dBID");
					c638285fe64dc17bf089f4eceb826d2cb.DBID = value;
					this.DidChangeValue("dBID");

					this.OnPropertyChanged("DBID");
				}
			}
		}
		[Export("defaultHtmlWelcomePage")]
		public string DefaultHtmlWelcomePage
		{
			// Returns null when the field is null, otherwise the member or an empty string.
			get { return c638285fe64dc17bf089f4eceb826d2cb == null ? null : c638285fe64dc17bf089f4eceb826d2cb.DefaultHtmlWelcomePage ?? string.Empty; }
			set { 
				// Assigning null over a stored empty string counts as a change, so it notifies and
				// then stores null.
				if (c638285fe64dc17bf089f4eceb826d2cb.DefaultHtmlWelcomePage != value)
				{
					this.WillChangeValue("defaultHtmlWelcomePage");
					c638285fe64dc17bf089f4eceb826d2cb.DefaultHtmlWelcomePage = value;
					this.DidChangeValue("defaultHtmlWelcomePage");

					this.OnPropertyChanged("DefaultHtmlWelcomePage");
				}
			}
		}
    }
}

/*
 * Lets the user pick profiler levels from a list. Each enum value is wrapped in an NSObject that
 * exposes "activated" and "name" to the array controller's bindings. Toggling a wrapper sets or
 * clears that value's bits in the controller's shared ProfilerLevel.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ProfilerLevelViewController")]
	public class ProfilerLevelViewController : BaseViewController
	{
		/// <summary>
		/// Used as a bit mask, and every wrapper reads and writes it.
		/// </summary>
		ProfilerLevel profilerLevel;
		public ProfilerLevel ProfilerLevel {
			get { return profilerLevel; }
			set { profilerLevel = value; }
		}

		public ProfilerLevelView View { get { return (ProfilerLevelView) base.View; } }

		public ProfilerLevelViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ProfilerLevelViewController (NSCoder coder) : base (coder)
		{
		} 

		public ProfilerLevelViewController () : base ("ProfilerLevelView_"+ Client.ApplicationModel.Current.Name, NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Keeps a back reference to the controller, so a wrapper never holds its own on/off state.
		/// </summary>
		sealed class ProfilerLevelWrap : NSObject
		{
			private readonly ProfilerLevelViewController controller;
			private readonly ProfilerLevel value;
			private string name;

			public ProfilerLevelWrap(string name, ProfilerLevel value, ProfilerLevelViewController controller)
			{
				this.name = name;
				this.value = value;
				this.controller = controller;
			}

			[Export("activated")]
			public bool IsActivated
			{
				// True only when all of this value's bits are set. For example, a level of 0b0101
				// with Value 0b0100 gives 0b0100, so it reads as activated. A Value of 0 always
				// reads as activated.
				get { return (controller.ProfilerLevel & Value) == Value; }
				set
				{ 
					WillChangeValue("activated");
					// Setting ORs the bits in; clearing ANDs with the complement, so 0b0101
					// cleared of 0b0100 becomes 0b0001.
					if (value)
						controller.ProfilerLevel = controller.ProfilerLevel | Value; 
					else
						controller.ProfilerLevel &= ~Value;
					DidChangeValue("activated");
				}
			}

			[Export("name")]
			public string Name
			{
				get { return name; }
				set
				{ 
					WillChangeValue("name");
					name = value; 
					DidChangeValue("name");
				}
			}

			/// <summary>
			/// Read-only: a wrapper stays tied to one enum value for its lifetime.
			/// </summary>
			public ProfilerLevel Value
			{
				get { return value; }
			}
		}
		
		#region Event Handlers
		[Outlet]  NSArrayController acProfilerLevels { get; set; }
		[Outlet]  Client.HeaderView hvHeaderView { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeaderView.Title = Properties.UIResources.FrmDebugLevel_WizardTitle;
			// Rows sort by their translated name, ignoring case and following the user's locale.
			acProfilerLevels.SortDescriptors = new NSObject[] { new NSSortDescriptor("name", true, new ObjCRuntime.Selector("localizedCaseInsensitiveCompare:")) };
			// Builds one wrapper for every value returned by Enum.GetValues, so adding an enum
			// member adds a row.
			var levels = ((ProfilerLevel[])Enum.GetValues(typeof(ProfilerLevel))).ToList()
				.Select(x => new ProfilerLevelWrap(Managers.LocalizationManager.TranslateEnum(x), x, this)).ToArray();
            acProfilerLevels.AddObjects(NSArray.FromNSObjects(levels));
		}
		#endregion
	}
}

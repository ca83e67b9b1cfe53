/*
 * Backs a dialog that asks for a comment on a connection log entry, showing its name, its start
 * and end times, and the duration between them. The view class only supplies the native
 * constructors. The controller exposes its fields as key-value-observable properties that the nib
 * binds to. LoadDataInControls fills in the name and times, AwakeFromNib sets up the header and
 * the initial OK state, and each edit of the notes or message re-evaluates whether OK is enabled.
 * The computed duration stays current for bindings because it is declared dependent on the start
 * and end dates.
 */
using System;
using AppKit;
using Client;
using Client.Forms;
using Client.Presenters;
using Client.Scaffolds;
using Core;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	#region View

	[Foundation.Register("ConnectionLogCommentView")]
	public class ConnectionLogCommentView : BaseView
	{
		#region Constructors

		public ConnectionLogCommentView(System.IntPtr handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public ConnectionLogCommentView(Foundation.NSCoder coder) : base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}

	#endregion

	[Foundation.Register("ConnectionLogCommentViewController")]
	public class ConnectionLogCommentViewController : BaseViewController
	{
		#region Properties

		public ConnectionLogCommentView View => (ConnectionLogCommentView)base.View;

		string _name;
		[Export("name")]
		public string Name
		{
			get
			{
				return _name;
			}

			private set
			{
				_name = value;
			}
		}

		[Outlet]
		HeaderView headerView { get; set; }

		/// <summary>
		/// Stored as a DateTime and converted to and from NSDate at the property boundary, so
		/// bindings see Foundation dates.
		/// </summary>
		System.DateTime _startDateTime;
		[Export("startDate")]
		public Foundation.NSDate StartDate
		{
			get
			{
				return _startDateTime.ToNSDate();
			}
			set
			{
				WillChangeValue("startDate");
				this._startDateTime = value.ToDateTime();
				DidChangeValue("startDate");
			}
		}

		System.DateTime _endDateTime;
		[Export("endDate")]
		public Foundation.NSDate EndDate
		{
			get
			{
				return _endDateTime.ToNSDate();
			}
			set
			{
				WillChangeValue("endDate");
				this._endDateTime = value.ToDateTime();
				DidChangeValue("endDate");
			}
		}

		/// <summary>
		/// Computed from the two stored times on each read and has no backing field, so its change
		/// notification comes from the dependency declared below.
		/// </summary>
		[Export("durationValue")]
		public string DurationValue => FormatManager.GetDurationText(_startDateTime, _endDateTime);

		string _comment;
		[Export("notes")]
		public string Notes
		{
			get
			{
				return _comment;
			}
			set
			{
				WillChangeValue("notes");
				this._comment = value;
				DidChangeValue("notes");
				SetControlStates();
			}
		}

		bool _hasEndDateTime;
		[Export("hasEndDate")]
		public bool HasEndDate
		{
			get
			{
				return _hasEndDateTime;
			}
			set
			{
				WillChangeValue("hasEndDate");
				this._hasEndDateTime = value;
				DidChangeValue("hasEndDate");
			}
		}

		string _errorText;
		[Export("message")]
		public string Message
		{
			get
			{
				return _errorText;
			}
			set
			{
				WillChangeValue("message");
				this._errorText = value;
				DidChangeValue("message");
				SetControlStates();
			}
		}

		/// <summary>
		/// Cocoa calls this to learn which keys affect another key; adding startDate and endDate
		/// for durationValue makes bound controls re-read the duration whenever either date
		/// changes.
		/// </summary>
		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			NSMutableSet keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));

			if (key == "durationValue")
			{
				NSObject[] k = { (NSString)"startDate", (NSString)"endDate" };
				keyPaths.AddObjects(k);
			}

			return keyPaths;
		}

		#endregion

		#region Display

		public ConnectionLogCommentViewController(IntPtr handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public ConnectionLogCommentViewController(NSCoder coder) : base(coder)
		{
		}

		public ConnectionLogCommentViewController() : base("ConnectionLogCommentViewController", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// SetControlStates runs first so the OK button's initial state reflects the current notes
		/// and message.
		/// </summary>
		public override void AwakeFromNib()
		{
			SetControlStates();

			headerView.Title = UIResources.FrmConnectionLogComment_WizardTitle;
			headerView.Image = ImageResources.RibbonNoteLarge;

			base.AwakeFromNib();
		}

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion

		#region Methods

		public void LoadDataInControls(string name, System.DateTime startDateTime, System.DateTime endDateTime)
		{
			this.Name = name;
			this._startDateTime = startDateTime;
			this._endDateTime = endDateTime;
		}

		/// <summary>
		/// OK is enabled when a comment is present, or, with no comment, when a message is present;
		/// for example, notes "" with message "x" enables it, while both empty disables it.
		/// </summary>
		public void SetControlStates()
		{
			DialogHost.OKButton.Enabled = string.IsNullOrEmpty(_comment) ? !string.IsNullOrEmpty(_errorText) : true;
		}

		#endregion
	}
}

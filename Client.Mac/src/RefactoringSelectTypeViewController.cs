/*
 * Lets the user pick a connection type and, where that type has them, one of its sub-templates,
 * through properties bound by their exported key names. On nib load it lists the names of the
 * descriptors that are neither Dynamic nor Embedded nor excluded, then selects the first. Setting
 * CurrentConnectionType refills Details from the chosen descriptor's sub-templates and sets
 * EnableDetails according to whether any exist. Callers read the result through
 * SelectedConnectionTypeDescriptor and SelectedDetailID, both resolved by name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RefactoringSelectTypeViewController")]
	public class RefactoringSelectTypeViewController : BaseViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public RefactoringSelectTypeViewController (IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public RefactoringSelectTypeViewController (NSCoder coder) : base (coder)
		{
		}
		// Call to load from the XIB/NIB file
		public RefactoringSelectTypeViewController () : base ("RefactoringSelectTypeView", NSBundle.MainBundle)
		{
		}
		#endregion

		#region Outlets

		[Outlet]
		private HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion

		#region owned variables/properties

		private string[] _connectionTypes;
		[Export("connectionTypes")]
		public string[] ConnectionTypes
		{
			get => _connectionTypes;
			set
			{
				WillChangeValue("connectionTypes");
				_connectionTypes = value;
				DidChangeValue("connectionTypes");
			}
		}

		private string _currentConnectionType;
		[Export("currentConnectionType")]
		public string CurrentConnectionType
		{
			get => _currentConnectionType;
			set
			{
				WillChangeValue("currentConnectionType");
				_currentConnectionType = value;
				DidChangeValue("currentConnectionType");
				// The detail list is rebuilt after observers have seen the new type, so every
				// assignment, including the one in AwakeFromNib, refreshes Details.
				OnCurrentConnectionTypeChanged();
			}
		}

		private string _currentDetail;
		[Export("currentDetail")]
		public string CurrentDetail
		{
			get => _currentDetail;
			set
			{
				WillChangeValue("currentDetail");
				_currentDetail = value;
				DidChangeValue("currentDetail");
			}
		}

		private string[] _details;
		[Export("details")]
		public string[] Details
		{
			get => _details;
			set
			{
				WillChangeValue("details");
				_details = value;
				DidChangeValue("details");
			}
		}

		private bool _enableDetails;
		[Export("enableDetails")]
		public bool EnableDetails
		{
			get => _enableDetails;
			set
			{
				WillChangeValue("enableDetails");
				_enableDetails = value;
				DidChangeValue("enableDetails");
			}
		}

		#endregion

		public new RefactoringSelectTypeView View => (RefactoringSelectTypeView) base.View;

		#region base overrides

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			var descriptors = new List<ConnectionTypeDescriptor>();

			headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmRefactoringSelectType_WizardTitle;
			headerView.Image = ImageResources.RibbonTemplateLarge;

			foreach (ConnectionTypeDescriptor type in Kernel.ConnectionTypeService.Descriptors)
			{
				if (type.ConnectionCategory == ConnectionCategory.Dynamic || type.ConnectionCategory == ConnectionCategory.Embedded ||
				    Kernel.ConnectionService.IsExcludedType(type))
				{
					continue;
				}

				descriptors.Add(type);
			}

			// The list is sorted by the descriptors' own comparison before the names are taken, so
			// the name chosen below depends on that ordering.
			descriptors.Sort();

			ConnectionTypes = descriptors.Select(descriptor => descriptor.Name).ToArray();
			// With no eligible types, CurrentConnectionType stays unset and no details are loaded.
			if (ConnectionTypes.Length > 0)
			{
				CurrentConnectionType = ConnectionTypes[0];
			}
		}

		#endregion

		#region private methods

		private void OnCurrentConnectionTypeChanged()
		{
			// CurrentDetail is cleared first so a stale detail never stays paired with the new
			// type. If the name matches no descriptor, the method stops here with CurrentDetail
			// null and with Details and EnableDetails left unchanged.
			CurrentDetail = null;

			List<string> details = new List<string>();

			ConnectionTypeDescriptor connectionTypeDescriptor =
				Kernel.ConnectionTypeService.Descriptors.FirstOrDefault(
					descriptor => descriptor.Name == _currentConnectionType);

			if (connectionTypeDescriptor == null)
				return;

			foreach (var subTemplateDescriptor in connectionTypeDescriptor.SubTemplateDescriptors)
			{
				details.Add(subTemplateDescriptor.Name);
			}
			// Names are sorted alphabetically and the first becomes the current detail; for
			// example, sub-templates named B and A give Details [A, B] with A selected.
			details.Sort();

			Details = details.ToArray();
			if (Details.Any())
			{
				CurrentDetail = Details[0];
			}

			UpdateDetailAvailability();
		}

		private void UpdateDetailAvailability()
		{
			EnableDetails = _details.Any();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Matches by name against all descriptors, not just the listed ones; with duplicate names,
		/// the first in the service's order wins.
		/// </summary>
		public ConnectionTypeDescriptor SelectedConnectionTypeDescriptor => Kernel.ConnectionTypeService.Descriptors.FirstOrDefault(
			descriptor => descriptor.Name == CurrentConnectionType);

		public string SelectedDetailID
		{
			get
			{
				var ctd = this.SelectedConnectionTypeDescriptor;
                if (ctd == null)
				{
					return string.Empty;
				}

				// A Generic type returns its own subtype whatever detail is chosen. Any other type
				// returns the SubTemplateID of the sub-template named CurrentDetail, or an empty
				// string when no sub-template has that name.
				if (ctd.ConnectionType == ConnectionType.Generic)
				{
					return ctd.SubType;
				}
				else
				{
					foreach (var sd in ctd.SubTemplateDescriptors)
					{
						if (sd.Name == this.CurrentDetail)
						{
							return sd.SubTemplateID;
						}
					}

					return string.Empty;
				}
			}
		}

		#endregion
	}
}

/*
 * Loads the Route 53 resource record sets from AwsManager and shows them as a two-level tree in an
 * outline view through a tree controller. Each record set becomes a branch model, and each of its
 * resource records becomes a leaf. The models expose their data as key-value properties
 * ("children", "count", "leaf", "name", "tTL", "type", "value"), which the tree controller and
 * columns read. An error with a non-empty code shows a message and leaves the current tree
 * unchanged.
 */
namespace Client
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using Amazon.Route53.Model;
	using AppKit;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Aws;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;
	using Foundation;

	[Register("AwsResourceRecordsSetViewController")]
	public class AwsResourceRecordsSetViewController : BaseViewController, IEmbeddedAwsPanel
	{
		public AwsResourceRecordsSetViewController(IntPtr handle)
			: base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public AwsResourceRecordsSetViewController(NSCoder coder) : base(coder)
		{
		}

		public AwsResourceRecordsSetViewController()
			: base("AwsResourceRecordsSetViewController", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// The cast throws InvalidCastException if the loaded view is not an
		/// AwsResourceRecordsSetView.
		/// </summary>
		public new AwsResourceRecordsSetView View
		{
			get
			{
				return ((AwsResourceRecordsSetView) base.View);
			}
		}

		public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
		{
			AwsManager.AwsErrorInfo awsErrorInfo;
			List<ResourceRecordSet> domains = AwsManager.GetResourceRecordSets(awsApiCallInfo, out awsErrorInfo);

			// An error object whose ErrorCode is null or empty is ignored, so the returned list is
			// still shown or cleared.
			if (awsErrorInfo != null)
			{
				if (!string.IsNullOrEmpty(awsErrorInfo.ErrorCode))
				{
					UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
					return;
				}
			}

			// An empty or missing result clears the tree.
			if (domains == null || domains.Count <= 0)
			{
				tcRecordSet.Content = new NSMutableArray();
				return;
			}


			List<RecordSetItemModel> items = new List<RecordSetItemModel>();

			foreach (ResourceRecordSet resourceRecordSet in domains)
			{
				items.Add(new RecordSetItemModel(resourceRecordSet));
			}

			// Content is replaced as a whole, so rows from an earlier call do not remain.
			NSMutableArray array = new NSMutableArray();
			array.AddObjects(items.ToArray());
			tcRecordSet.Content = array;

			// This runs after Content is set, because the nodes only exist once the controller has
			// content.
			this.ovRecordSet.ExpandAll(); // so all the _nested_ branches are expanded
		}

		[Outlet]
		private NSOutlineView ovRecordSet { get; set; }

		[Outlet]
		private NSTreeController tcRecordSet { get; set; }

		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		private class RecordSetItemModel : NSObject
		{
			private readonly bool _leaf; // ! Important to stay bool, not string.
			private readonly string _name;
			private readonly string _tTL;
			private readonly string _type2;
			private readonly string _value;
			/// <summary>
			/// Only the constructors fill this list, so a node's children are fixed once it is
			/// built.
			/// </summary>
			private readonly List<RecordSetItemModel> _Children = new List<RecordSetItemModel>();

			public RecordSetItemModel(ResourceRecordSet domain)
			{
				if (domain != null)
				{
					// Each resource record in the set becomes one leaf child. A set holding three
					// records gives a branch with three leaves.
					AddChildrenFromArray(domain.ResourceRecords.ToArray());
					_leaf = false;
					_type2 = domain.Type; // ! Important to send string
					_name = domain.Name;
					// The TTL number is shown as text, so 300 becomes "300".
					_tTL = domain.TTL.ToString();
					// Branch rows show a fixed resource label in the value column, and the record
					// values appear on their leaves.
					_value = UIResources.gbRouteTrafficTo;
				}
			}

			/// <summary>
			/// Leaf nodes leave the name unset, so it reads as null.
			/// </summary>
			public RecordSetItemModel(ResourceRecord value)
			{
				_leaf = true;
				_type2 = string.Empty; // ! Important to send string
				_value = value.Value;
				_tTL = string.Empty;
			}

			[Export("children")]
			private RecordSetItemModel[] Children
			{
				// Each read returns a new array copied from the list.
				get
				{
					return _Children.ToArray();
				}
			}

			[Export("count")]
			private int ChildrenCount
			{
				get
				{
					return _Children.Count;
				}
			}

			[Export("leaf")]
			private bool Leaf
			{
				get
				{
					return _leaf;
				}
			}

			[Export("name")]
			private string Name
			{
				get
				{
					return _name;
				}
			}

			[Export("tTL")]
			private string TTL
			{
				get
				{
					return _tTL;
				}
			}

			[Export("type")]
			private string Type
			{
				get
				{
					return _type2;
				}
			}

			[Export("value")]
			private string Value
			{
				get
				{
					return _value;
				}
			}

			/// <summary>
			/// Adds one branch child for each record set, and each of those branches gets its own
			/// record leaves.
			/// </summary>
			public void AddChildrenFromArray(ResourceRecordSet[] domains)
			{
				foreach (ResourceRecordSet domain in domains)
				{
					_Children.Add(new RecordSetItemModel(domain));
				}
			}

			private void AddChildrenFromArray(ResourceRecord[] records)
			{
				foreach (ResourceRecord record in records)
				{
					_Children.Add(new RecordSetItemModel(record));
				}
			}
		}

		/// <summary>
		/// Each outlet is disposed and then nulled, and the null checks make a second call do
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.tcRecordSet != null)
			{
				this.tcRecordSet.Dispose();
				this.tcRecordSet = null;
			}

			if (this.ovRecordSet != null)
			{
				this.ovRecordSet.Dispose();
				this.ovRecordSet = null;
			}
		}
	}
}

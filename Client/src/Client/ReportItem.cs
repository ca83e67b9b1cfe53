using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client
{
	/// <summary>
	/// Content of a node in the report picker: a report type (its descriptor and category) or a
	/// category (no descriptor).
	/// </summary>
	public class ReportItem : NSObject
	{
		public ReportItem(ReportCategory category)
		{
			this.Category = category;
		}

		public ReportItem(ReportDescriptor reportDescriptor) : this(reportDescriptor.Category)
		{
			this.ReportDescriptor = reportDescriptor;
		}

		public ReportCategory Category { get; }

		public ReportDescriptor ReportDescriptor { get; }
	}
}

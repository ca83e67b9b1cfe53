using System;
using System.ComponentModel;
using AppKit;
using Foundation;

namespace Client.Scaffolds
{
	public class BatchActionResultsModel: NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.BatchActionResults batchActionResults;

		public BatchActionResultsModel (IntPtr handle): base (handle) => batchActionResults = new Daldevel.RemoteDesktopManager.Business.BatchActionResults();
		public BatchActionResultsModel (Daldevel.RemoteDesktopManager.Business.BatchActionResults batchActionResults) => this.batchActionResults = batchActionResults;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged (string name) => PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (name));


		[Export("errorCount")]
		public int ErrorCount 
		{ 
			get
			{
				if (this.batchActionResults == null)
					return 0;
				return this.batchActionResults.ErrorCount;
			}
		}
		
		[Export("resultCount")]
		public int ResultCount 
		{ 
			get
			{
				if (this.batchActionResults == null)
					return 0;
				return this.batchActionResults.ResultCount;
			}
		}
		
		[Export("skipCount")]
		public int SkipCount 
		{ 
			get
			{
				if (this.batchActionResults == null)
					return 0;
				return this.batchActionResults.SkipCount;
			}
		}
		
		[Export("successCount")]
		public int SuccessCount 
		{ 
			get
			{
				if (this.batchActionResults == null)
					return 0;
				return this.batchActionResults.SuccessCount;
			}
		}


	}

}

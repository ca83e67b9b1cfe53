using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace Client
{
	/// <summary>
	/// The list of a file view's transfers: one row per upload or download command, with its
	/// progress, until it completes. Abort asks the owner to stop the row's command.
	/// </summary>
	[Register("TransferView")]
	public class TransferView : NSView
	{
		private readonly List<Transfer> _transfers = new List<Transfer>();

		public TransferView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TransferView(NSCoder coder) : base(coder)
		{
		}

		public event Action<Transfer> OnAbort;

		public IEnumerable<Transfer> Transfers => _transfers.ToArray();

		public Transfer AddTransfer(IntPtr id, string source, string target, bool download)
		{
			var transfer = new Transfer(this, id, source, target, download);
			_transfers.Add(transfer);
			return transfer;
		}

		/// <summary>A transfer known by its GUID (the Google Drive explorer's action IDs).</summary>
		public Transfer AddTransfer(Guid guid, string source, string target, bool download)
		{
			var transfer = AddTransfer(IntPtr.Zero, source, target, download);
			transfer.GUID = guid;
			return transfer;
		}

		public void Abort(Transfer transfer)
		{
			OnAbort?.Invoke(transfer);
		}

		public class Transfer
		{
			public enum CompletionStatus
			{
				Success,
				Failure,
				Aborted
			}

			private readonly TransferView _owner;

			internal Transfer(TransferView owner, IntPtr id, string source, string target, bool download)
			{
				_owner = owner;
				ID = id;
				Source = source;
				Target = target;
				Download = download;
			}

			public IntPtr ID { get; }

			public Guid GUID { get; internal set; }

			public string Source { get; }

			public string Target { get; }

			public bool Download { get; }

			public ulong Progress { get; set; }

			public ulong Size { get; set; }

			public CompletionStatus? Status { get; private set; }

			/// <summary>A completed transfer leaves the list with its final status.</summary>
			public void Complete(CompletionStatus status)
			{
				Status = status;
				_owner._transfers.Remove(this);
			}
		}
	}
}

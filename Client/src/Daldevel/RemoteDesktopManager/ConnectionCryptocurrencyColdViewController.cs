/*
 * Shows a bitcoin address's balance, its value in USD, a QR code of the address and a list of its
 * transactions for one connection. LoadConnectionInControls stores the model and calls LoadData,
 * which runs LoadBlockchainData on a thread-pool task. The lookup result is passed to
 * ThreadManager.Invoke, which sets the observed properties, builds the QR image and refills
 * TransactionsController. The refresh button repeats the same lookup. ConnectionModel must be set
 * before any load, because the lookup reads its DataEntry address.
 */
using System;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using CoreImage;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Register exposes the class to Objective-C under this name, so the nib can create it.
	/// </summary>
	[Register ("ConnectionCryptocurrencyColdViewController")]
	public class ConnectionCryptocurrencyColdViewController : BaseViewController
	{
		#region Private Members

		private ConnectionModel _connectionModel;

		private string _cryptoBalance;
		private string _cryptoBalanceUSD;

		private NSImage _addressQR;

		#endregion Private Members

		#region Constructors

		public ConnectionCryptocurrencyColdViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionCryptocurrencyColdViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the nib named ConnectionCryptocurrencyColdView from the main bundle.
		/// </summary>
		public ConnectionCryptocurrencyColdViewController () : base ("ConnectionCryptocurrencyColdView", NSBundle.MainBundle)
		{
		}

		#endregion Constructors

		#region Properties

		[Export ("connectionModel")]
		public ConnectionModel ConnectionModel {
			get { return _connectionModel; }
			set {
				// The key passed to WillChangeValue and DidChangeValue must match the Export name,
				// or bound controls will not refresh.
				WillChangeValue ("connectionModel");
				_connectionModel = value;
				DidChangeValue ("connectionModel");
			}
		}

		[Export ("cryptoBalance")]
		public string CryptoBalance {
			get {
				// An unset balance reads as "0 BTC". The "0" is cached in the field without a
				// change notification.
				if (_cryptoBalance == null)
					_cryptoBalance = string.Format("{0}", 0);
				// The unit is added only when read, so setters take the bare number: setting "1.5"
				// reads back as "1.5 BTC".
				return _cryptoBalance + " BTC";
			}
			set {
				WillChangeValue ("cryptoBalance");
				_cryptoBalance = value;
				DidChangeValue ("cryptoBalance");
			}
		}

		[Export ("cryptoBalanceUSD")]
		public string CryptoBalanceUSD {
			get {
				if (_cryptoBalanceUSD == null)
					_cryptoBalanceUSD = string.Format("{0}", 0);
				return _cryptoBalanceUSD + " USD";
			}
			set {
				WillChangeValue ("cryptoBalanceUSD");
				_cryptoBalanceUSD = value;
				DidChangeValue ("cryptoBalanceUSD");
			}
		}

		[Export ("addressQR")]
		public NSImage AddressQR {
			get { return _addressQR; }
			set {
				WillChangeValue ("addressQR");
				_addressQR = value;
				DidChangeValue ("addressQR");
			}
		}

		/// <summary>
		/// Hides the base View with a cast, which throws if the loaded view is of another type.
		/// </summary>
		public new ConnectionCryptocurrencyColdView View {
			get {
				return (ConnectionCryptocurrencyColdView)base.View;
			}
		}

		#endregion Properties

		#region Public Methods

		public void LoadConnectionInControls(ConnectionModel connectionModel)
		{
			/// Set ConnectionModel
			ConnectionModel = connectionModel;

			/// Update the content of the controls using Blockchain.com API
			LoadData ();
		}
		#endregion

		#region Private & Protected methods

		private void LoadData ()
		{
			// The task is not awaited. Each call, refresh included, starts a separate lookup, and
			// its errors are caught inside LoadBlockchainData.
			var task = Task.Run (LoadBlockchainData);
		}
		
		private void LoadQRCode(string BitcoinPublicAddress)
		{
			// Generate the QR Code
			var qr = new CIQRCodeGenerator { Message = NSData.FromString (BitcoinPublicAddress), CorrectionLevel = "H" };
			var ciImage = qr.OutputImage;
			// Scale up to make it not blurry
			const int size = 130;
			// This is integer division, so the scale is a whole number. For example, an extent 33
			// wide gives 130 / 33 = 3, so the image is 99 wide.
			var scaleX = size / (int) ciImage.Extent.Width;
			var scaleY = size / (int) ciImage.Extent.Height;
			var scale = CGAffineTransform.MakeScale (scaleX, scaleY);
			var imageRep = NSCIImageRep.FromCIImage (ciImage.ImageByApplyingTransform (scale));
			var qrCodeImage = new NSImage (imageRep.Size);
			qrCodeImage.AddRepresentation (imageRep);
			AddressQR = qrCodeImage;
		}

		private void LoadTransactions (System.Collections.Generic.List<BlockchainLookupResult.TransactionResult> transactions)
		{
			// Remove items in TransactionsController
			NSRange nSRange = new NSRange (0, TransactionsController.ArrangedObjects().Length);
			TransactionsController.Remove (NSIndexSet.FromNSRange (nSRange));

			//Load transaction data in TransactionsController
			transactions.ForEach ((tx) => {
				// A negative amount shows in red. Zero and positive amounts show in green; for
				// example, -0.01 is red.
				var transactionItem = new TransactionItem {
					Hash = tx.Hash,
					Date = tx.Date.ToShortDateString (),
					Address = tx.Address,
					Amount = string.Format ("{0}", tx.Amount),
					TextColor = tx.Amount < 0 ? NSColor.SystemRedColor : NSColor.SystemGreenColor,
				};
				TransactionsController.AddObject (transactionItem);
			});
		}

		#endregion Private & Protected methods

		#region Interface Connections

		[Outlet]
		NSArrayController TransactionsController { get; set; }

		[Action ("RefreshButton_Click:")]
		private void RefreshButton_Click (NSObject sender)
		{
			LoadData();
		}
		#endregion Interface Connections

		#region Dispose methods

		/// <summary>
		/// Disposes the outlet and sets it to null, so a second call does nothing.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			if (TransactionsController != null) {
				TransactionsController.Dispose ();
				TransactionsController = null;
			}
		}

		#endregion Dispose methods

		#region Private Classes

		/// <summary>
		/// Row object whose exported keys (txHash, date, address, amount, textColor) let the table
		/// columns bind to them by key path.
		/// </summary>
		private class TransactionItem : NSObject
		{
			#region Properties

			[Export ("txHash")]
			public string Hash { get; set; }

			[Export ("date")]
			public string Date { get; set; }

			[Export ("address")]
			public string Address { get; set; }

			[Export ("amount")]
			public string Amount { get; set; }

			[Export ("textColor")]
			public NSColor TextColor { get; set; }

			#endregion Properties
		}

		#endregion Private Classes

		#region Private methods
		private void LoadBlockchainData ()
		{
			// This stays null when the lookup throws, so the controls keep their previous values.
			BlockchainLookupResult _blockchainComData = null;

			try
			{
				// Get the data using API
				_blockchainComData = CryptocurrencyManager.GetBlockchainComData (ConnectionModel.DataEntry.BitcoinPublicAddress);
			}
			catch (Exception ex)
			{
				// Only the message is logged. The exception is not rethrown.
				LogManager.LogError (ex.Message);
			}

			// Load controls with JSON data.
			if (_blockchainComData != null)
			{
				ThreadManager.Invoke (() =>
				{
					// Load the data in the Controls
					CryptoBalance = string.Format ("{0}", _blockchainComData.Balance);
					// The balance is multiplied by USDMultiplier and rounded to two places: 0.5 ×
					// 30000.456 = 15000.228, which shows as 15000.23.
					CryptoBalanceUSD = string.Format ("{0}", Math.Round (_blockchainComData.Balance * _blockchainComData.USDMultiplier, 2));
					LoadQRCode (ConnectionModel.DataEntry.BitcoinPublicAddress);
					LoadTransactions (_blockchainComData.Transactions);
				}, false, false);
			}
		}
		#endregion Private methods
	}
}

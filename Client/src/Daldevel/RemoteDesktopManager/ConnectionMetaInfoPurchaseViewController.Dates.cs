namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Text;

	using AppKit;
	using Foundation;

	using Daldevel.RemoteDesktopManager.Managers;

	/// <summary>
	/// The purchase page's dates: they come from the entry's meta information, the hardware age and
	/// the remaining warranty follow them, and the warranty end can be exported as a calendar
	/// (.ics) event that the system's calendar opens.
	/// </summary>
	public partial class ConnectionMetaInfoPurchaseViewController
	{
		private void RefreshData()
		{
			var metaInformation = ConnectionModel?.Connection?.MetaInformation;

			PurchaseDate = metaInformation?.PurchaseDate?.ToNSDate();
			HasPurchaseDate = metaInformation?.PurchaseDate != null;
			WarrantyDate = metaInformation?.Warranty?.ToNSDate();
			HasWarrantyDate = metaInformation?.Warranty != null;
		}

		private void UpdateHardwareAge()
		{
			HardwareAge = HasPurchaseDate && PurchaseDate != null ? FormatManager.GetAge(PurchaseDate.ToDateTime()) : string.Empty;
		}

		private void UpdateRemainingWarranty()
		{
			RemainingWarranty = HasWarrantyDate && WarrantyDate != null ? FormatManager.GetRemaining(WarrantyDate.ToDateTime()) : string.Empty;
		}

		/// <summary>
		/// Writes the warranty end of the entry as an all-day event to a temporary .ics file and
		/// opens it. Nothing is written without a warranty date.
		/// </summary>
		private void ExportToIcsDoWork(object sender, DoWorkEventArgs e)
		{
			var connection = ConnectionModel?.Connection;
			var warranty = connection?.MetaInformation?.Warranty;

			if (warranty == null)
			{
				return;
			}

			Kernel.UIService.Invoke(new Action(StartExportProgress));

			var day = warranty.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
			var text = new StringBuilder()
				.AppendLine("BEGIN:VCALENDAR")
				.AppendLine("VERSION:2.0")
				.AppendLine("PRODID:-//" + ApplicationManager.ApplicationName + "//EN")
				.AppendLine("BEGIN:VEVENT")
				.AppendLine("UID:" + connection.ID + "-warranty")
				.AppendLine("DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture))
				.AppendLine("DTSTART;VALUE=DATE:" + day)
				.AppendLine("SUMMARY:" + connection.Name)
				.AppendLine("END:VEVENT")
				.AppendLine("END:VCALENDAR")
				.ToString();

			var fileName = Path.Combine(Path.GetTempPath(), connection.ID + ".ics");
			File.WriteAllText(fileName, text);

			Kernel.UIService.Invoke(new Action(() => NSWorkspace.SharedWorkspace.OpenFile(fileName)));
		}
	}
}

/*
 * Holds the fields of an email, such as contact details, subject, message and ticket type. The
 * constructor sets four text fields to empty strings and leaves Name null.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public class EmailInfo
	{
		public EmailInfo()
		{
			this.Email = string.Empty;
			this.CompanyName = string.Empty;
			this.Message = string.Empty;
			this.Subject = string.Empty;
		}

		public string CompanyName { get; set; }

		public string Email { get; set; }

		public bool LockedEmail { get; set; }

		public string Message { get; set; }

		public string Name { get; set; }

		public string Subject { get; set; }

		public TicketType TicketType { get; set; }
	}
}

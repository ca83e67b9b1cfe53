/*
 * Holds one folder's fields as strings, filled by TeamPassHelper from the server's JSON responses,
 * and shared with callers as a plain data object.
 */
namespace TeamPassManagement
{
	public class TeamPassFolder
	{
		#region Public Properties

		public string AccessType { get; set; }
		public string ID { get; set; }
		public string Level { get; set; }
		public string ParentID { get; set; }
		public string Path { get; set; }
		public string PersonalFolder { get; set; }
		public string RenewalPeriod { get; set; }
		public string Title { get; set; }

		#endregion
	}
}

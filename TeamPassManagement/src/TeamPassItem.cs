/*
 * Holds one stored entry's fields as strings, filled by TeamPassHelper from JSON keys such as "pw"
 * and "TeamPassFolder_id".
 */
namespace TeamPassManagement
{
	public class TeamPassItem
	{
		#region Public Properties

		public string Description { get; set; }
		public string Email { get; set; }
		public string FolderID { get; set; }
		public string ID { get; set; }
		public string Label { get; set; }
		public string Login { get; set; }
		public string Password { get; set; }
		public string Path { get; set; }
		public string Url { get; set; }

		#endregion
	}
}

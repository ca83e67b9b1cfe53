/*
 * Wraps the server's REST API as static async methods, each sending one GET request of the form
 * "{Uri}/api/index.php/{action}/{endpoint}/{payload}?apikey={key}". The action is one of add,
 * delete, info, read or update. Write payloads are semicolon-joined fields, Base64-encoded as
 * UTF-8. Replies are parsed with Json.NET, and either a value is picked by its property position
 * or the reply is mapped into TeamPassFolder or TeamPassItem objects. Uri and ApiKey are shared
 * static state that must be set before any call. Failures are caught and printed to the console,
 * then returned as an empty string, null or a partial list.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace TeamPassManagement
{
	public static class TeamPassHelper
	{
		#region Private members

		/// <summary>
		/// These action names become the URL segment that follows the script path.
		/// </summary>
		private const string ADD = "add";
		/// <summary>
		/// This is the path of the API script, not the key; the key comes from ApiKey.
		/// </summary>
		private const string APIKEY = "api/index.php";
		private const string DELETE = "delete";
		private const string INFO = "info";
		private const string READ = "read";
		private const string UPDATE = "update";

		/// <summary>
		/// A single HttpClient serves every request from every method.
		/// </summary>
		private static readonly HttpClient Client = new HttpClient();

		private static string apiKey;

		#endregion

		#region Public members

		/// <summary>
		/// The setter stores the raw key, while the getter returns it as a ready query string, so
		/// each URL simply ends with ApiKey.
		/// </summary>
		public static string ApiKey { get { return "?apikey=" + apiKey; } set { apiKey = value; } }
		/// <summary>
		/// This is the base address with no trailing slash, because the format strings insert "/"
		/// before the script path.
		/// </summary>
		public static string Uri { get; set; }

		public static async Task<string> AddFolder (string title, string complexity_level, string parent_id, string renewal_period, string personnal)
		{
			string REST_END_POINT_NAME = "folder";
			// For example, ("Ops","2","5","0","1") gives "Ops;2;5;0;1" before encoding. Values are
			// not escaped, so a ';' inside one of them shifts every later field.
			string data = title + ";" + complexity_level + ";" + parent_id + ";" + renewal_period + ";" + personnal;
			string folder_id;

			try {
				// The new id is read as the value of the second property of the reply object,
				// matched by position and not by name.
				folder_id = (string)JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, ADD, REST_END_POINT_NAME, Base64Encode (data), ApiKey))
				).Properties ().ElementAt (1).Value;
			} catch (Exception e) {
				// Any failure lands here, whether in the request, the JSON parse or a reply with
				// fewer than two properties, and the caller only sees an empty string.
				Console.WriteLine (e);
				return string.Empty;
			}

			return folder_id;
		}

		public static async Task<string> AddItem (string label, string password, string description, string folderId,
												  string login, string email, string url, string [] tags,
												  bool modifiedByAnyOne)
		{
			string REST_END_POINT_NAME = "item";
			string data = label + ";" + password + ";" + description + ";" + folderId + ";" +
						  login + ";" + email + ";" + url + ";";
			string tagsString = string.Empty;
			string item_id;

			// Tags are joined with spaces into one field. Tags must not be null, because this
			// foreach runs outside the try.
			foreach (string tag in tags) {
				tagsString = tagsString + tag + " ";
			}

			// This drops the trailing space. An empty array leaves an empty string, so the tags
			// field is sent empty.
			if (tagsString.Length > 0)
				tagsString = tagsString.Substring (0, tagsString.Length - 1);

			// With tags ["a","b"] and modifiedByAnyOne true, the payload ends in "...;url;a b;1".
			data = data + tagsString + ";" + (modifiedByAnyOne ? "1" : "0");
			data = Base64Encode (data);

			try {
				item_id = (string)JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, ADD, REST_END_POINT_NAME, data, ApiKey))
				).Properties ().ElementAt (1).Value;
			} catch (Exception e) {
				Console.WriteLine (e);
				return string.Empty;
			}

			return item_id;
		}

		public static async Task<string> AddUser (string login, string name, string lastname, string password,
												  string email, string administratedBy, bool readOnly,
												  string [] roles, bool userIsAdmin, bool userIsManager,
												  bool personnalFolder)
		{
			string REST_END_POINT_NAME = "user";
			string data = login + ";" + name + ";" + lastname + ";" + password + ";" + email + ";" +
						  administratedBy + ";" + (readOnly ? "1" : "0") + ";";
			string user_id;

			// Roles are joined with commas. With no roles, an extra ';' is appended so that the
			// single-character trim below removes it instead of a needed separator.
			if (roles != null && roles.Length > 0) {
				foreach (string role in roles) {
					data = data + role + ",";
				}
			} else {
				data += ";";
			}

			// With roles ["r1","r2"], "...;0;r1,r2," becomes "...;0;r1,r2;". With no roles,
			// "...;0;;" becomes "...;0;" and then "...;0;;", which leaves the roles field empty.
			data = data.Substring (0, data.Length - 1);
			data += ";";

			data = data + (userIsAdmin ? "1" : "0") + ";" + (userIsManager ? "1" : "0") + ";" + (personnalFolder ? "1" : "0");

			try {
				// Unlike AddFolder and AddItem, the user id is taken from the first property of
				// the reply.
				user_id = (string)JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, ADD, REST_END_POINT_NAME, Base64Encode (data), ApiKey))
				).Properties ().ElementAt (0).Value;
			} catch (Exception e) {
				Console.WriteLine (e);
				return string.Empty;
			}

			return user_id;
		}

		public static string Base64Decode (string base64EncodedData)
		{
			// Input that is not valid Base64 throws FormatException, and this method does not
			// catch it.
			var base64EncodedBytes = System.Convert.FromBase64String (base64EncodedData);
			return System.Text.Encoding.UTF8.GetString (base64EncodedBytes);
		}

		public static string Base64Encode (string text)
		{
			// Every add and update payload in this class passes through here before it is placed
			// in the URL path.
			return System.Convert.ToBase64String (System.Text.Encoding.UTF8.GetBytes (text));
		}

		public static async Task<string> DeleteFolder (string folderId)
		{
			string REST_END_POINT_NAME = "folder";
			string success;

			try {
				// The folder id is sent as a plain path segment without Base64, and the first
				// reply property is returned.
				success = (string)JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, DELETE, REST_END_POINT_NAME, folderId, ApiKey))
				).Properties ().ElementAt (0).Value;
			} catch (Exception e) {
				Console.WriteLine (e);
				return string.Empty;
			}

			return success;
		}

		/// <summary>
		/// Callers get no result and cannot await completion. Any exception from the request is
		/// printed, and the reply body is ignored.
		/// </summary>
		public static async void DeleteItem (string itemId)
		{
			string REST_END_POINT_NAME = "item";

			try {
				await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, DELETE, REST_END_POINT_NAME, itemId, ApiKey));
			} catch (Exception e) {
				Console.WriteLine (e);
			}
		}

		public static async Task<string> DeleteTeamPassFolder (string [] folderIds)
		{
			string REST_END_POINT_NAME = "folder";
			string data = string.Empty;
			string success;

			// Ids are joined with ';' and sent without encoding, so ["4","9"] becomes "4;9".
			foreach (string id in folderIds) {
				data = data + id + ";";
			}

			// folderIds must hold at least one id, because this cut of the trailing ';' runs
			// outside the try.
			data = data.Substring (0, data.Length - 1);

			try {
				success = (string)JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, DELETE, REST_END_POINT_NAME, data, ApiKey))
				).Properties ().ElementAt (0).Value;
			} catch (Exception e) {
				Console.WriteLine (e);
				return string.Empty;
			}

			return success;
		}

		public static async Task<string> EditFolder (string folderId, string title, string complexity_level,
													 string renewal_period)
		{
			string REST_END_POINT_NAME = "folder";
			// Unlike the add payloads, this one keeps a trailing ';', as in "Docs;3;30;".
			string data = title + ";" + complexity_level + ";" + renewal_period + ";";
			string success;

			try {
				// Update URLs carry one more segment than the others: the target id comes first,
				// then the encoded payload.
				success = (string)JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}/{5}{6}", Uri, APIKEY, UPDATE, REST_END_POINT_NAME,
								   folderId, Base64Encode (data), ApiKey))
				).Properties ().ElementAt (0).Value;
			} catch (Exception e) {
				Console.WriteLine (e);
				return string.Empty;
			}

			return success;
		}

		public static async Task<string> EditItem (string itemId, string label, string password, string description,
												   string folderId, string login, string email, string url,
												   string [] tags, bool modifiedByAnyOne)
		{
			string REST_END_POINT_NAME = "item";
			string data = label + ";" + password + ";" + description + ";" + folderId + ";" +
						  login + ";" + email + ";" + url + ";";
			string tagsString = string.Empty;
			string success;

			foreach (string tag in tags) {
				tagsString = tagsString + tag + " ";
			}

			if (tagsString.Length > 0)
				tagsString = tagsString.Substring (0, tagsString.Length - 1);

			data = data + tagsString + ";" + (modifiedByAnyOne ? "1" : "0");
			data = Base64Encode (data);

			try {
				// The result is read from the second reply property, while EditFolder reads the
				// first.
				success = (string)JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}/{5}{6}", Uri, APIKEY, UPDATE, REST_END_POINT_NAME, itemId,
								   data, ApiKey))
				).Properties ().ElementAt (1).Value;
			} catch (Exception e) {
				Console.WriteLine (e);
				return string.Empty;
			}

			return success;
		}

		public static async Task<TeamPassFolder> GetFolderInformation (string folderId)
		{
			string REST_END_POINT_NAME = "folder";
			TeamPassFolder folder = new TeamPassFolder ();

			try {
				IEnumerable<JProperty> data = JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, INFO, REST_END_POINT_NAME, folderId, ApiKey))
				).Properties ();
				// The properties are materialized once, so the positional reads below do not
				// re-enumerate the JSON.
				JProperty[] properties = data as JProperty[] ?? data.ToArray ();

				// Fields are assigned by the order of the reply's properties, not by their names.
				// ID, Level and AccessType are left unset.
				folder.Title = (string)properties.ElementAt (0);
				folder.PersonalFolder = (string)properties.ElementAt (1);
				folder.RenewalPeriod = (string)properties.ElementAt (2);
				folder.ParentID = (string)properties.ElementAt (3);
				folder.Path = (string)properties.ElementAt (4);
			} catch (Exception e) {
				Console.WriteLine (e);
				// Any failure returns null instead of a partly filled folder.
				return null;
			}

			return folder;
		}

		public static async Task<List<TeamPassFolder>> GetFolders (string username)
		{
			string REST_END_POINT_NAME = "userfolders";
			List<TeamPassFolder> folders = new List<TeamPassFolder> ();

			try {
				// The reply is expected to be an object whose property values are themselves
				// objects with id, title, level and access_type keys; the property names are
				// ignored.
				foreach (var d in JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, READ, REST_END_POINT_NAME, username, ApiKey))
				).Properties ()) {
					TeamPassFolder folder = new TeamPassFolder ();
					JObject data = (JObject)d.Value;
					folder.ID = (string)data ["id"];
					folder.Title = (string)data ["title"];
					folder.Level = (string)data ["level"];
					folder.AccessType = (string)data ["access_type"];
					folders.Add (folder);
				}

				// Folders are added one by one, so an exception partway through still returns the
				// ones parsed so far. A caller cannot tell a failure from a short list.
				return folders;
			} catch (Exception e) {
				Console.WriteLine (e);
				return folders;
			}
		}

		/// <summary>
		/// This sends a single id to the "items" endpoint and expects a JSON array back, so the
		/// result is a list even for one item.
		/// </summary>
		public static async Task<List<TeamPassItem>> GetItemInformation (string itemId)
		{
			string REST_END_POINT_NAME = "items";
			List<TeamPassItem> items = new List<TeamPassItem> ();

			try {
				JArray data = JArray.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, READ, REST_END_POINT_NAME, itemId, ApiKey))
				);

				for (int i = 0; i < data.Count (); i++) {
					TeamPassItem item = new TeamPassItem ();
					item.ID = (string)data [i] ["id"];
					item.Label = (string)data [i] ["label"];
					item.Description = (string)data [i] ["description"];
					item.Login = (string)data [i] ["login"];
					item.Email = (string)data [i] ["email"];
					item.Url = (string)data [i] ["url"];
					item.Password = (string)data [i] ["pw"];
					// The folder id is read from the key "TeamPassFolder_id", as in every item
					// mapping in this class.
					item.FolderID = (string)data [i] ["TeamPassFolder_id"];
					item.Path = (string)data [i] ["path"];
					items.Add (item);
				}
			} catch (Exception e) {
				Console.WriteLine (e);
				// A non-array reply or a failed request returns the items mapped so far, possibly
				// none.
				return items;
			}

			return items;
		}

		/// <summary>
		/// This uses the same read action as the other readers, but on the "folder" endpoint, and
		/// expects an array of item objects.
		/// </summary>
		public static async Task<List<TeamPassItem>> GetItemsInFolder (string folderId)
		{
			string REST_END_POINT_NAME = "folder";
			List<TeamPassItem> items = new List<TeamPassItem> ();

			try {
				JArray data = JArray.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, READ, REST_END_POINT_NAME, folderId, ApiKey))
				);

				for (int i = 0; i < data.Count (); i++) {
					TeamPassItem item = new TeamPassItem ();
					item.ID = (string)data [i] ["id"];
					item.Label = (string)data [i] ["label"];
					item.Description = (string)data [i] ["description"];
					item.Login = (string)data [i] ["login"];
					item.Email = (string)data [i] ["email"];
					item.Url = (string)data [i] ["url"];
					item.Password = (string)data [i] ["pw"];
					item.FolderID = (string)data [i] ["TeamPassFolder_id"];
					item.Path = (string)data [i] ["path"];
					items.Add (item);
				}
			} catch (Exception e) {
				Console.WriteLine (e);
				return items;
			}

			return items;
		}

		public static async Task<List<TeamPassItem>> GetItemsInformation (string [] itemIds)
		{
			string REST_END_POINT_NAME = "items";
			List<TeamPassItem> items = new List<TeamPassItem> ();
			string joinedIds = string.Empty;
			// Ids are joined with ';' and sent unencoded, so ["3","7"] becomes "3;7". itemIds must
			// hold at least one id for the trim below, which runs outside the try.
			foreach (string t in itemIds)
				joinedIds += t + ";";
			joinedIds = joinedIds.Substring (0, joinedIds.Length - 1);

			try {
				JArray data = JArray.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, READ, REST_END_POINT_NAME, joinedIds, ApiKey))
				);

				for (int i = 0; i < data.Count (); i++) {
					TeamPassItem item = new TeamPassItem ();
					item.ID = (string)data [i] ["id"];
					item.Label = (string)data [i] ["label"];
					item.Description = (string)data [i] ["description"];
					item.Login = (string)data [i] ["login"];
					item.Email = (string)data [i] ["email"];
					item.Url = (string)data [i] ["url"];
					item.Password = (string)data [i] ["pw"];
					item.FolderID = (string)data [i] ["TeamPassFolder_id"];
					item.Path = (string)data [i] ["path"];
					items.Add (item);
				}
			} catch (Exception e) {
				Console.WriteLine (e);
				return items;
			}

			return items;
		}

		/// <summary>
		/// The "userpw" reply is read as an object keyed by entry, like GetFolders, rather than as
		/// an array. Each property value is mapped to an item.
		/// </summary>
		public static async Task<List<TeamPassItem>> GetUserItems (string username)
		{
			string REST_END_POINT_NAME = "userpw";
			List<TeamPassItem> items = new List<TeamPassItem> ();

			try {
				foreach (var d in JObject.Parse (await Client.GetStringAsync (
					string.Format ("{0}/{1}/{2}/{3}/{4}{5}", Uri, APIKEY, READ, REST_END_POINT_NAME, username, ApiKey))
				).Properties ()) {
					TeamPassItem item = new TeamPassItem ();
					JObject data = (JObject)d.Value;
					item.ID = (string)data ["id"];
					item.Label = (string)data ["label"];
					item.Description = (string)data ["description"];
					item.Login = (string)data ["login"];
					item.Email = (string)data ["email"];
					item.Url = (string)data ["url"];
					item.Password = (string)data ["pw"];
					item.FolderID = (string)data ["TeamPassFolder_id"];
					item.Path = (string)data ["path"];
					items.Add (item);
				}

				return items;
			} catch (Exception e) {
				Console.WriteLine (e);
				return items;
			}
		}

		#endregion
	}
}

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// One row of a server role list: a role of the enumeration, a custom role (its text) or a
	/// header (text only, never selectable). Table cells bind to its exported keys.
	/// </summary>
	public class ServerRole : NSObject
	{
		private bool selected;

		public ServerRole(ServerFeatureRole role, bool selected)
		{
			Role = role;
			Text = role.ToString();
			this.selected = selected;
		}

		public ServerRole(string text, bool selected)
		{
			Text = text;
			this.selected = selected;
		}

		public ServerRole(string headerText)
		{
			Text = headerText;
			IsHeader = true;
		}

		public ServerFeatureRole? Role { get; }

		[Export("text")]
		public string Text { get; }

		[Export("isHeader")]
		public bool IsHeader { get; }

		[Export("selected")]
		public bool Selected
		{
			get { return selected; }
			set
			{
				WillChangeValue("selected");
				selected = value;
				DidChangeValue("selected");
			}
		}
	}
}

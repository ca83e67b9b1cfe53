/*
 * Holds the access and refresh tokens from a GoToAssist login and renders them as a short labelled
 * text block.
 */
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Resources;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business;

public class GoToAssistLoginResponse
{
	public string AccessToken { get; set; }

	public string RefreshToken { get; set; }

	/// <summary>
	/// A token line is written only when that token is non-empty, so an empty response prints just
	/// the opening and closing lines.
	/// </summary>
	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("class LoginResponse {\n");
		string accessToken = AccessToken;
		if (!string.IsNullOrEmpty(accessToken))
		{
			stringBuilder.AppendFormat("  accessToken: {0}\n", accessToken);
		}
		string refreshToken = RefreshToken;
		if (!string.IsNullOrEmpty(refreshToken))
		{
			stringBuilder.AppendFormat("  refresh_token: {0}\n", refreshToken);
		}
		stringBuilder.Append("}\n");
		return stringBuilder.ToString();
	}
}

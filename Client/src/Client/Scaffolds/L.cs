using System.Globalization;

namespace Client.Scaffolds
{
	/// <summary>
	/// Accessor of the strings the scaffolds read by number. Their table is not part of this source, so
	/// each number gives itself as its string (each stays distinct); nothing is decoded.
	/// </summary>
	internal static class L
	{
		public static string S(int id)
		{
			return id.ToString(CultureInfo.InvariantCulture);
		}
	}
}

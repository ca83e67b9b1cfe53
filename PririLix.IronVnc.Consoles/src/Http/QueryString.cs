namespace PririLix.IronVnc.Consoles.Http;

/// <summary>Reads the parameters of a URL query.</summary>
internal static class QueryString
{
	/// <summary>
	/// Splits <c>?a=1&amp;b=2</c> (the leading <c>?</c> is optional) into unescaped names and
	/// values; the first occurrence of a name wins and a name without <c>=</c> has an empty value.
	/// </summary>
	public static IReadOnlyDictionary<string, string> Parse(string query)
	{
		var result = new Dictionary<string, string>(StringComparer.Ordinal);
		foreach (var part in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			var equals = part.IndexOf('=');
			var name = equals < 0 ? part : part[..equals];
			var value = equals < 0 ? string.Empty : part[(equals + 1)..];
			result.TryAdd(Unescape(name), Unescape(value));
		}

		return result;
	}

	private static string Unescape(string text) => Uri.UnescapeDataString(text);
}

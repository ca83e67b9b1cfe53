/*
 * Builds manifest resource names and reads embedded text resources.
 */
using System.IO;
using System.Reflection;

namespace Client.Helpers
{
	public static class ResourceHelper
	{
        /// <summary>
        /// Prefixes the executing assembly's name, so Resources.Images.X.ico becomes the assembly
        /// name followed by .Resources.Images.X.ico.
        /// </summary>
        public static string GetFullResourceNameFromQualifiedName(string name)
		{
			string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
			return string.Join(".", assemblyName, name);
		}

		private const string PREVIOUS_FOLDER = "/Core/";

		/// <summary>
		/// Keeps only the part after the last slash or backslash and turns .cs into .glade, so
		/// src/Views/Foo.cs gives Foo.glade.
		/// </summary>
		public static string GetFullResourceNameFromPath(string name)
		{
			return name
				.Substring(name.LastIndexOfAny("\\/".ToCharArray()) + 1)
				.Replace(".cs", ".glade");
		}

		/// <summary>
		/// Looks in the executing assembly first, then in the entry assembly, and returns an empty
		/// string when neither has the resource.
		/// </summary>
		public static string GetDataFromResource(string name)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream? stream = assembly.GetManifestResourceStream(name);
			if (stream == null)
			{
				assembly = Assembly.GetEntryAssembly()!;
				if (assembly == null)
				{
					return string.Empty;
				}

				stream = assembly.GetManifestResourceStream(name);
			}

			if (stream == null)
			{
				return string.Empty;
			}

			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
    }
}

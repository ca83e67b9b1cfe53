/*
 * Maps source and qualified names to embedded resource names and reads resource text.
 * CreateBuilder in BuilderHelper uses GetFullResourceNameFromPath to turn a view's source path
 * into its glade file name.
 */
using System;
using System.IO;
using System.Reflection;

namespace Client.Helpers
{
    public static class ResourceHelper
    {
        const string PREVIOUS_FOLDER = "/Core/";

        /// <summary>
        /// Prefixes the executing assembly's simple name, e.g. for an assembly named "X",
        /// "Views.Main.glade" becomes "X.Views.Main.glade".
        /// </summary>
        public static string GetFullResourceNameFromQualifiedName(string name)
        {
            var callingOrEntryAssembly = Assembly.GetExecutingAssembly().GetName().Name;

            return $"{callingOrEntryAssembly}.{name}";
        }

        public static string GetFullResourceNameFromPath(string name)
        {
            // Keeps the text after the last slash or backslash; with no separator LastIndexOfAny
            // gives -1, so the whole string is kept. Every ".cs" occurrence is replaced, not just
            // the extension.
            var baseName = name.Substring(name.LastIndexOfAny(@"\/".ToCharArray()) + 1);

            return baseName.Replace(".cs", ".glade");
        }

        /// <summary>
        /// Looks in the executing assembly first, then the entry assembly, and returns an empty
        /// string when neither has the resource. The stream is read as text with StreamReader's
        /// default encoding detection and disposed with the reader.
        /// </summary>
        public static string GetDataFromResource(string name)
        {
            var callingOrEntryAssembly = Assembly.GetExecutingAssembly();
            var inputstream = callingOrEntryAssembly.GetManifestResourceStream(name);

            if (inputstream == null)
            {
                callingOrEntryAssembly = Assembly.GetEntryAssembly();
                if (callingOrEntryAssembly == null)
                {
                    return string.Empty;
                }
                inputstream = callingOrEntryAssembly.GetManifestResourceStream(name);
            }

            if (inputstream == null)
            {
                return string.Empty;
            }

            using var reader = new StreamReader(inputstream);
            return reader.ReadToEnd();
        }
    }
}

using System.Runtime.CompilerServices;

namespace Client.Helpers;

/// <summary>
/// The views that name their .glade by their own source file (see BuilderHelper.CreateBuilder).
/// </summary>
public static class BuilderHelperSourceFile
{
    extension(BuilderHelper)
    {
        /// <summary>
        /// The path of the calling source file, as GetCallingFile gives it.
        /// </summary>
        public static string GetSourceFile([CallerFilePath] string path = "") => path;
    }
}

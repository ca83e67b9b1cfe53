using System.Runtime.CompilerServices;

namespace Client.Helpers
{
    /// <summary>
    /// The path of the source file that calls <see cref="GetThisFilePath"/>, for
    /// <see cref="BuilderHelper.CreateBuilder"/> from a constructor that chains to another.
    /// </summary>
    public static class MethodHelper
    {
        public static string GetThisFilePath([CallerFilePath] string path = "") => path;
    }
}

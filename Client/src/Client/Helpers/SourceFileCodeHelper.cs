using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Client.Helpers
{
    /// <summary>
    /// The source path of the class that reads <see cref="Path"/>, for <see cref="BuilderHelper.CreateBuilder"/> from a
    /// constructor that chains to another: the calling class's name with ".cs", which picks its .glade resource.
    /// </summary>
    public static class SourceFileCodeHelper
    {
        public static string Path
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new StackFrame(1).GetMethod()?.DeclaringType?.Name + ".cs";
        }
    }
}

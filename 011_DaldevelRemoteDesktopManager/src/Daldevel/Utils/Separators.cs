namespace Daldevel.Utils
{
    /// <summary>Separator sets for string.Split.</summary>
    public static class Separators
    {
        /// <summary>Splits text into lines whether they end in CR LF, CR or LF (a CR LF pair leaves an empty entry between).</summary>
        public static readonly char[] CrLFCrAndLf = ['\r', '\n'];
    }
}

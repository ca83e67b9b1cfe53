namespace Daldevel.Utils
{
    /// <summary>Separator sets for string.Split.</summary>
    public static class Separators
    {
        /// <summary>Splits text into lines whether they end in CR LF, CR or LF (a CR LF pair leaves an empty entry between).</summary>
        public static readonly char[] CrLFCrAndLf = ['\r', '\n'];

        /// <summary>Joins the groups of an entry that stands in several (its Group, split on ';').</summary>
        public const string Group = ";";
    }
}

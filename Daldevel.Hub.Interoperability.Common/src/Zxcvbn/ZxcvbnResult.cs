namespace Daldevel.Zxcvbn
{
    /// <summary>
    /// The result of <see cref="Zxcvbn.Evaluate"/>.
    /// </summary>
    public class ZxcvbnResult
    {
        /// <summary>
        /// The strength score, from 0 (too guessable) to 4 (very unguessable).
        /// </summary>
        public int Score { get; set; }
    }
}

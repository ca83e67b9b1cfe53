namespace Daldevel.Zxcvbn
{
    /// <summary>
    /// Password strength estimation: hands on to the zxcvbn-core package.
    /// </summary>
    public static class Zxcvbn
    {
        /// <summary>
        /// Evaluates the password and returns its score (0 to 4).
        /// </summary>
        public static ZxcvbnResult Evaluate(string password)
        {
            return new ZxcvbnResult { Score = new global::Zxcvbn.Zxcvbn().EvaluatePassword(password).Score };
        }
    }
}

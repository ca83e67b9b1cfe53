namespace Daldevel.SpiceworksManagement
{
	/// <summary>
	/// Spiceworks login result.
	/// </summary>
	public class SpiceworksLoginResult	
    {
        /// <summary>
        /// Constructing this object performs the sign-in itself, so each new instance calls Login
        /// once more. A null client throws here.
        /// </summary>
        public SpiceworksLoginResult(SpiceworksWebClient webClient)
        {
			WebClient = webClient; 
			// Result is only ever set here, because its setter is private.
			Result = webClient.Login();
        }

		/// <summary>
		/// Gets a value indicating whether the login of this <see cref="SpiceworksLoginResult"/> succeeded.
		/// </summary>
		/// <value><c>true</c> if result; otherwise, <c>false</c>.</value>
		public bool Result { get; private set; }
		/// <summary>
		/// Gets the web client.
		/// </summary>
		/// <value>The web client.</value>
		public SpiceworksWebClient WebClient { get; private set; }
    }
}

namespace Belbedor.API.Server
{
	/// <summary>
	/// Class which stores identity configuration.
	/// </summary>
	internal class IdentityConfiguration
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="IdentityConfiguration"/> class.
		/// </summary>
		public IdentityConfiguration()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IdentityConfiguration"/> class.
		/// </summary>
		/// <param name="impersonate">if set to <c>true</c> then run under specified credentials.</param>
		/// <param name="domainName">Name of the domain.</param>
		/// <param name="userName">Name of the user.</param>
		/// <param name="password">The password.</param>
		public IdentityConfiguration(bool impersonate, string domainName, string userName, string password)
		{
			// Domain, user and password are meant to be used only when Impersonate is true.
			Impersonate = impersonate;
			DomainName = domainName;
			UserName = userName;
			Password = password;
		}
		#endregion

		/// <summary>
		/// The private setters mean the values can be set only through the constructor, so an
		/// instance is read-only once built.
		/// </summary>
		public bool Impersonate { get; private set; }
		public string DomainName { get; private set; }
		public string UserName { get; private set; }
		public string Password { get; private set; }
	}
}

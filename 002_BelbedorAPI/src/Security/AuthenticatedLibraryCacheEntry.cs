/*
 * Pairs user credentials with the library they were authenticated against. Both are set once at
 * construction and never change.
 */
using System;
using BelbeDor;

namespace Belbedor.API.Security
{
	internal class AuthenticatedLibraryCacheEntry
	{
		public AuthenticatedLibraryCacheEntry(UserCredentials userCredentials, Library library)
		{
			// Rejecting nulls here means neither getter can ever return null.
			if (userCredentials == null)
				throw new ArgumentNullException("userCredentials");

			if (library == null)
				throw new ArgumentNullException("library");

			_userCredentials = userCredentials;
			_library = library;
		}

		public UserCredentials UserCredentials
		{
			get { return _userCredentials; }
		}

		public Library Library
		{
			get { return _library; }
		}

		private UserCredentials _userCredentials;
        private Library _library;
	}
}

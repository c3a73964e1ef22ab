/*
 * Checks how a library session is opened and closed: logins by name and password or by token, the
 * results for bad passwords, unknown or missing libraries, out-of-date libraries, locked-out
 * users, missing API tokens and login methods the configuration refuses. Most tests go through the
 * Authentication service of an ApplicationContext, while the lockout and API token tests call
 * SessionAuthentication directly, with its credentials provider, its cache and the same string key
 * passed to both. Each test disposes its SampleLibrary when it ends.
 */
using System;
using System.IO;
using System.Xml;
using Belbedor.API;
using Belbedor.API.Configuration;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Security;
using Belbedor.API.Services;
using Belbedor.Framework.TestHelpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Belbedor.Tests.Api
{
    [TestClass]
    public class AuthenticationTests
    {
        [TestMethod]
        public void LoginOpensTheLibraryAndLogoutClosesIt()
        {
            using (var library = new SampleLibrary())
            {
                var context = new ApplicationContext(library.Libraries);
                var authentication = context.GetServiceInstance<Authentication>();

                LoginResponse response = authentication.Login(SampleLibrary.Alias, "admin", "admin");

                Assert.AreEqual(LoginResult.Success, response.Result);
                Assert.IsNotNull(response.Token);
                // Logging in through the service also marks the context as logged in, so library
                // services called through the same context work afterwards.
                Assert.IsTrue(authentication.IsLoggedIn());
                Assert.AreEqual("Sample library", context.GetServiceInstance<Library>().GetInformation().Title);
                authentication.Logout();
                Assert.IsFalse(authentication.IsLoggedIn());
                // After Logout the same context refuses library calls with
                // AuthenticationException.
                MsTestHelper.AssertExceptionThrown<AuthenticationException>(() => context.GetServiceInstance<Library>().GetInformation());
            }
        }

        [TestMethod]
        public void LoginRefusesAWrongPasswordAnUnknownAliasAndAMissingFile()
        {
            using (var library = new SampleLibrary())
            {
                // The Missing entry points at a file the test never creates.
                library.Libraries.Add(new JetLibraryConfiguration("Missing", Path.Combine(library.Folder, "none.xml")));
                var authentication = new ApplicationContext(library.Libraries).GetServiceInstance<Authentication>();

                Assert.AreEqual(LoginResult.FailureIncorrectUsernameOrPassword, authentication.Login(SampleLibrary.Alias, "admin", "wrong").Result);
                // An unknown alias and a configured alias whose file is absent both give
                // FailureDatabaseNotFound, which is distinct from the result for a wrong password.
                Assert.AreEqual(LoginResult.FailureDatabaseNotFound, authentication.Login("Unknown", "admin", "admin").Result);
                Assert.AreEqual(LoginResult.FailureDatabaseNotFound, authentication.Login("Missing", "admin", "admin").Result);
                // None of the three failed attempts leaves the service logged in.
                Assert.IsFalse(authentication.IsLoggedIn());
            }
        }

        [TestMethod]
        public void LoginWithATokenRestoresTheUsersSession()
        {
            using (var library = new SampleLibrary())
            {
                var context = new ApplicationContext(library.Libraries);
                var authentication = context.GetServiceInstance<Authentication>();
                authentication.Login(SampleLibrary.Alias, "admin", "admin");
                // User 3 is the admin account whose password is changed; the new password contains
                // a vertical bar.
                context.GetServiceInstance<Belbedor.API.Services.UserAccount>().ChangePassword(3, "ad|min");
                // The token is taken from a login with the new password, and the session it stands
                // for must survive the Logout that follows.
                string token = authentication.Login(SampleLibrary.Alias, "admin", "ad|min").Token;
                authentication.Logout();

                LoginResponse response = authentication.Login(token);

                Assert.AreEqual(LoginResult.Success, response.Result);
                Assert.IsTrue(authentication.IsLoggedIn());
            }
        }

        [TestMethod]
        public void AnOlderLibraryNeedsAnUpgradeBeforeLogin()
        {
            using (var library = new SampleLibrary())
            {
                // Lowers the library's Version attribute from 6.07 to 6.05 so the login has to
                // report that an upgrade is needed.
                System.IO.File.WriteAllText(library.FilePath, System.IO.File.ReadAllText(library.FilePath).Replace("Version=\"6.07\"", "Version=\"6.05\""));
                var authentication = new ApplicationContext(library.Libraries).GetServiceInstance<Authentication>();
                var utility = new LibraryUtility();

                Assert.AreEqual(LoginResult.FailureLibraryUpgradeNeeded, authentication.Login(SampleLibrary.Alias, "admin", "admin").Result);
                // The version string 6.05 is expected to read as Version(6, 5).
                Assert.AreEqual(new Version(6, 5), utility.GetVersion(library.Libraries[SampleLibrary.Alias]));
                utility.Upgrade(library.Libraries[SampleLibrary.Alias], new UserCredentials(SampleLibrary.Alias, "admin", "admin"));
                Assert.AreEqual(new Version(6, 7), utility.GetVersion(library.Libraries[SampleLibrary.Alias]));
                // A second upgrade of an already upgraded library leaves it at 6.7 and does not
                // fail.
                utility.Upgrade(library.Libraries[SampleLibrary.Alias], new UserCredentials(SampleLibrary.Alias, "admin", "admin"));
                Assert.AreEqual(new Version(6, 7), utility.GetVersion(library.Libraries[SampleLibrary.Alias]));
                Assert.AreEqual(LoginResult.Success, authentication.Login(SampleLibrary.Alias, "admin", "admin").Result);
                Assert.IsTrue(utility.TestConnection(library.Libraries[SampleLibrary.Alias]));
                Assert.IsFalse(utility.TestConnection(new JetLibraryConfiguration("Missing", Path.Combine(library.Folder, "none.xml"))));
            }
        }

        [TestMethod]
        public void RepeatedFailedLoginsLockTheUserOut()
        {
            using (var library = new SampleLibrary())
            {
                var provider = new SingleUserCredentialsProvider("key");
                // With a limit of 2, the first bad password gives
                // FailureIncorrectUsernameOrPassword, the second reaches the limit, and from then
                // on even the correct password gives FailureTooManyTries.
                var authentication = new SessionAuthentication(library.Libraries, provider, new AuthenticatedLibraryCache(TimeSpan.FromMinutes(5)), null, "key", false, new UserAccessLimiterConfiguration(2));

                Assert.AreEqual(LoginResult.FailureIncorrectUsernameOrPassword, authentication.Login(new UserCredentials(SampleLibrary.Alias, "admin", "bad"), false, true));
                Assert.AreEqual(LoginResult.FailureTooManyTries, authentication.Login(new UserCredentials(SampleLibrary.Alias, "admin", "bad"), false, true));
                Assert.AreEqual(LoginResult.FailureTooManyTries, authentication.Login(new UserCredentials(SampleLibrary.Alias, "admin", "admin"), false, true));
            }
        }

        [TestMethod]
        public void AnApiTokenIsRequiredWhenTheServerAsksForOne()
        {
            using (var library = new SampleLibrary())
            {
                // The true argument makes an API token required, and the limiter is null, so no
                // lockout is involved.
                var authentication = new SessionAuthentication(library.Libraries, new SingleUserCredentialsProvider("key"), new AuthenticatedLibraryCache(TimeSpan.FromMinutes(5)), null, "key", true, null);

                authentication.IdentityToken = "not a token";
                Assert.AreEqual(LoginResult.FailureInvalidApiToken, authentication.Login(new UserCredentials(SampleLibrary.Alias, "admin", "admin"), false, true));
                // A token made by encrypting the library alias with the same key the
                // authentication was given is accepted.
                authentication.IdentityToken = Belbedor.Framework.Util.CryptoUtil.Encrypt(SampleLibrary.Alias, "key");
                Assert.AreEqual(LoginResult.Success, authentication.Login(new UserCredentials(SampleLibrary.Alias, "admin", "admin"), false, true));
            }
        }

        [TestMethod]
        public void LicensingAnswersUnlicensed()
        {
            using (var library = new SampleLibrary())
            {
                var licensing = library.LoggedIn().GetServiceInstance<Licensing>();

                // With no licences, the counts are zero and every licence check answers false.
                Assert.AreEqual(0, licensing.GetReviewerLicenses().TotalLicenses);
                Assert.AreEqual(0, licensing.GetReviewerLicenses().LicensedReviewers.Count);
                Assert.IsFalse(licensing.IsLicensedForReviewer());
                Assert.IsFalse(licensing.IsLicensedForLive());
            }
        }

        [TestMethod]
        public void AConfiguredMethodDecidesHowAUserNameLogsIn()
        {
            using (var library = new SampleLibrary())
            {
                var configuration = new Belbedor.Framework.Authentication.AuthenticationConfiguration();
                // Configures only the BelbeDorUser method.
                configuration.ReadXml(XmlReader.Create(new StringReader("<BelbedorAuthentication><Method>BelbeDorUser</Method></BelbedorAuthentication>")));
                var authentication = new SessionAuthentication(library.Libraries, new SingleUserCredentialsProvider("key"), new AuthenticatedLibraryCache(TimeSpan.FromMinutes(5)), configuration, "key", false, null);
                var service = new ApplicationContext(authentication).GetServiceInstance<Authentication>();

                Assert.AreEqual(LoginResult.Success, service.Login(SampleLibrary.Alias, "admin", "admin").Result);
                // A user name qualified with a domain, such as CORP\admin, is refused with
                // FailureBadMethod instead of being checked as a plain name.
                Assert.AreEqual(LoginResult.FailureBadMethod, service.Login(SampleLibrary.Alias, @"CORP\admin", "admin").Result);
                Assert.AreEqual(LoginResult.FailureBadMethod, service.LoginWithRemoteActiveDirectory(SampleLibrary.Alias, "admin", "admin").Result);
                // A directory group's name is the CN of its distinguished name; one without a CN has none.
                var lookup = Belbedor.Framework.ActiveDirectory.ActiveDirectoryByLookup.CreateInstance();
                // The private instance method is found through reflection by its name; if it is
                // renamed, GetMethod returns null and the test fails with a NullReferenceException
                // instead of an assertion.
                Assert.IsNull(lookup.GetType().GetMethod("CommonNameFromDistinguishedName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(lookup, new object[] { "OU=Staff,DC=corp" }));
            }
        }
    }
}

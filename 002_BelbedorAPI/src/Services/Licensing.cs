using System;
using System.Collections.Generic;
using System.Linq;
using Belbedor.API.Dto;
using Belbedor.API.Server;
using BelbeDor;
using BelbeDor.Licensing;
using BelbeDor.Reviewer;
using System.ServiceModel;

namespace Belbedor.API.Services
{
    /// <summary>
    /// Implementation of ILicensing contract
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "Licensing", Contract = typeof(ILicensing))]
    public class Licensing : ServiceBase, ILicensing
    {

        #region public methods

        /// <summary>
        /// Gets the reviewer licenses.
        /// </summary>
        /// <returns></returns>
        public ReviewerLicenses GetReviewerLicenses()
        {
            ValidateMethodCall(AccessType.Read);

            ReviewerLicensing licensing = new ReviewerLicensing(Library);
            // LicensedReviewers holds only the user IDs of the current reviewer license holders.
            return new ReviewerLicenses
            {
                TotalLicenses = licensing.GetTotalReviewerLicenses(),
                LicensedReviewers = licensing.GetReviewLicenseHolders().Select(user => user.UserID).ToList()
            };

        }

        /// <summary>
        /// Determines whether the library is licensed for review(ers) functionality
        /// </summary>
        /// <returns>
        ///   <c>true</c> if licensed; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLicensedForReviewer()
        {
            ValidateMethodCall(AccessType.Read);
            ReviewerLicensing licensing = new ReviewerLicensing(Library);
            bool hasReviewerLicense = licensing.GetTotalReviewerLicenses() > 0;
            // Reviewer functionality needs both a reviewer license count above zero and the live
            // license.
            return hasReviewerLicense && HasLiveLicense();
        }

        /// <summary>
        /// Determines whether the library is licensed for Live functionality
        /// </summary>
        /// <returns>
        ///   <c>true</c> if licensed; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLicensedForLive()
        {
            ValidateMethodCall(AccessType.Read);
            return HasLiveLicense();
        }

        private bool HasLiveLicense()
        {
            Dictionary<string, LicenseTokens> licensing = Library.LicenseAllocator.GetLicenseInformation();
            // Live is licensed only when the license information exists and contains the key
            // "LIVESRV"; null license information gives false.
            return licensing != null && licensing.ContainsKey("LIVESRV");
        }

        #endregion
    }
}

using System;

namespace EasyMobile
{
    /// <summary>
    /// Interface for services which require data privacy consent.
    /// </summary>
    public interface IConsentRequirable
    {
        /// <summary>
        /// Occurs when the data privacy consent has been updated.
        /// </summary>
        event Action<ConsentStatus> DataPrivacyConsentUpdated;

        /// <summary>
        /// Gets the data privacy consent given by the user for this service.
        /// </summary>
        /// <value>The data privacy consent.</value>
        ConsentStatus DataPrivacyConsent { get; }

        /// <summary>
        /// Marks the user's data privacy consent as granted for this service.
        /// </summary>
        void GrantDataPrivacyConsent();

        /// <summary>
        /// Marks the user's data privacy consent as revoked for this service.
        /// </summary> 
        void RevokeDataPrivacyConsent();
    }
}

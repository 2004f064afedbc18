using System;
using UnityEngine;

namespace EasyMobile
{
    /// <summary>
    /// The various directions to support.
    /// </summary>
    public enum AdOrientation
    {
        /// <summary>
        /// Portrait is 0, so an unset AdOrientation field means portrait.
        /// </summary>
        AdOrientationPortrait,
        AdOrientationLandscape,
        AdOrientationAll
    }

    /// <summary>
    /// The ad network the ad is served from.
    /// </summary>
    public enum AdNetwork
    {
        /// <summary>
        /// This order sets the numeric values that the per-format network enums below line up with.
        /// </summary>
        None,
        AdColony,
        AdMob,
        AudienceNetwork,
        Chartboost,
        Heyzap,
        IronSource,
        MoPub,
        TapJoy,
        UnityAds
    }

    /// <summary>
    /// Ad types.
    /// </summary>
    public enum AdType
    {
        /// <summary>
        /// Banner is 0, so an unset AdType means banner.
        /// </summary>
        Banner,
        Interstitial,
        Rewarded  
    }

    /// <summary>
    /// Child-directed treatment setting for ad requests.
    /// </summary>
    public enum AdChildDirectedTreatment
    {
        /// <summary>
        /// Unspecified is 0, so an unset field defaults to it.
        /// </summary>
        Unspecified,
        Yes,
        No
    }

    /// <summary>
    /// The positions of the ad.
    /// </summary>
    public enum BannerAdPosition
    {
        /// <summary>
        /// Top is 0, so an unset position means top.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// Values are explicit and skip 1 and 4, so each member keeps the same number as the same
    /// network in AdNetwork.
    /// </summary>
    public enum BannerAdNetwork
    {
        None = 0,
        AdMob = 2,
        AudienceNetwork = 3,
        Heyzap = 5,
        IronSource = 6,
        MoPub = 7
    }

    /// <summary>
    /// Members keep the same order as AdNetwork, so each value equals its AdNetwork counterpart;
    /// reordering breaks that.
    /// </summary>
    public enum InterstitialAdNetwork
    {
        None,
        AdColony,
        AdMob,
        AudienceNetwork,
        Chartboost,
        Heyzap,
        IronSource,
        MoPub,
        TapJoy,
        UnityAds
    }

    /// <summary>
    /// Members keep the same order as AdNetwork, so each value equals its AdNetwork counterpart;
    /// reordering breaks that.
    /// </summary>
    public enum RewardedAdNetwork
    {
        None,
        AdColony,
        AdMob,
        AudienceNetwork,
        Chartboost,
        Heyzap,
        IronSource,
        MoPub,
        TapJoy,
        UnityAds
    }

    public enum AutoAdLoadingMode
    {
        /// <summary>
        /// None is 0, so an unset field defaults to no automatic loading.
        /// </summary>
        None,
        LoadDefaultAds,
        LoadAllDefinedPlacements
    }

    public enum ClipPlayerScaleMode
    {
        /// <summary>
        /// None is 0, so an unset field defaults to no scaling.
        /// </summary>
        None,
        AutoHeight,
        AutoWidth
    }

    /// <summary>
    /// GDPR: Data privacy consent status.
    /// </summary>
    public enum ConsentStatus
    {
        /// <summary>
        /// Unknown consent status.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Consent granted.
        /// </summary>
        Granted = 1,

        /// <summary>
        /// Consent revoked.
        /// </summary>
        Revoked = 2
    }

    /// <summary>
    /// GDPR: EEA countries.
    /// </summary>
    public enum EEACountries
    {
        /// <summary>
        /// Values come from position, so new codes must go at the end to keep existing values. Both
        /// GB and UK, and both GR and EL, are separate members.
        /// </summary>
        None,
        AT,
        BE,
        BG,
        HR,
        CY,
        CZ,
        DK,
        EE,
        FI,
        FR,
        DE,
        GR,
        HU,
        IE,
        IT,
        LV,
        LT,
        LU,
        MT,
        NL,
        PL,
        PT,
        RO,
        SK,
        SI,
        ES,
        SE,
        GB,
        GF,
        PF,
        TF,
        EL,
        UK,
        IS,
        LI,
        NO,
        CH,
        AL,
        BA,
        MK,
        XK,
        ME,
        RS,
        TR
    }

    /// <summary>
    /// GDPR: Is the user to be determined to be within the EEA?.
    /// </summary>
    public enum EEARegionStatus
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// User in EEA.
        /// </summary>
        InEEA = 1,

        /// <summary>
        /// User not in EEA.
        /// </summary>
        NotInEEA = 2
    }

    /// <summary>
    /// GDPR: Methods for detecting whether the user is within the EEA.
    /// </summary>
    public enum EEARegionValidationMethods
    {
        /// <summary>
        /// Use the Google service.
        /// </summary>
        GoogleService = 0,

        /// <summary>
        /// Use the telephony network.
        /// </summary>
        Telephony = 1,

        /// <summary>
        /// Use the user's timezone.
        /// </summary>
        Timezone = 2,

        /// <summary>
        /// Use the user's locale.
        /// </summary>
        Locale = 3
    }

    /// <summary>
    /// Store types for in-app purchasing.
    /// </summary>
    public enum IAPStore
    {
        /// <summary>
        /// GooglePlay is 0 and is the default. The first five members match IAPAndroidStore in
        /// order and value.
        /// </summary>
        GooglePlay,
        AmazonAppStore,
        CloudMoolah,
        SamsungApps,
        XiaomiMiPay,
        MacAppStore,
        AppleAppStore,
        WinRT,
        TizenStore,
        FacebookStore
    }

    /// <summary>
    /// The first five members share IAPStore's order, so their values match. NotSpecified has no
    /// IAPStore counterpart.
    /// </summary>
    public enum IAPAndroidStore
    {
        GooglePlay,
        AmazonAppStore,
        CloudMoolah,
        SamsungApps,
        XiaomiMiPay,
        NotSpecified
    }

    /// <summary>
    /// Product types for in-app purchasing.
    /// </summary>
    public enum IAPProductType
    {
        /// <summary>
        /// Consumable is 0, so an unset product type means consumable.
        /// </summary>
        Consumable,
        NonConsumable,
        Subscription
    }

    /// <summary>
    /// GPGS Saved Games read data source.
    /// </summary>
    public enum GPGSSavedGameDataSource
    {
        /// <summary>
        /// Read from the cache or the network.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Read from the network only.
        /// </summary>
        ReadNetworkOnly = 1
    }

    /// <summary>
    /// Saved game conflict resolution strategy.
    /// </summary> 
    public enum SavedGameConflictResolutionStrategy
    {
        /// <summary>
        /// Use the base version.
        /// </summary>
        UseBase = 0,

        /// <summary>
        /// Use the remote version.
        /// </summary>
        UseRemote = 1
    }

    /// <summary>
    /// Multiplayer match types.
    /// </summary>
    public enum MatchType
    {
        /// <summary>
        /// Unknown is last, so a default MatchType is RealTime, not Unknown.
        /// </summary>
        RealTime,

        TurnBased,

        Unknown,
    }

    /// <summary>
    /// Push notification provider.
    /// </summary>
    public enum PushNotificationProvider
    {
        /// <summary>
        /// No provider service is used.
        /// </summary>
        None,

        /// <summary>
        /// OneSignal push notifications (https://onesignal.com).
        /// </summary>
        OneSignal,

        /// <summary>
        /// Firebase Cloud Messaging (https://firebase.google.com/docs/cloud-messaging).
        /// </summary>
        Firebase
    }

    /// <summary>
    /// Notification authorization options.
    /// </summary>
    [Flags]
    public enum NotificationAuthOptions
    {
        /// <summary>
        /// Display notification alerts.
        /// </summary>
        Alert = 1,

        /// <summary>
        /// Enable app icon badge notifications.
        /// </summary>
        Badge = 2,

        /// <summary>
        /// Enable notification sounds.
        /// </summary>
        Sound = 4
    }

    /// <summary>
    /// Notification repeat interval.
    /// </summary>
    public enum NotificationRepeat
    {
        /// <summary>
        /// No repeat.
        /// </summary>
        None = 0,

        /// <summary>
        /// Every minute.
        /// </summary>
        EveryMinute = 1,

        /// <summary>
        /// Every hour.
        /// </summary>
        EveryHour = 2,

        /// <summary>
        /// Every day.
        /// </summary>
        EveryDay = 3,

        /// <summary>
        /// Every week.
        /// </summary>
        EveryWeek = 4
    }
}

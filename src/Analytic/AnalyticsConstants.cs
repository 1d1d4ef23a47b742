/*
 * Declares the analytics event names and the parameter keys that can go with them. Nothing here
 * sends events; the enums only fix the names that other code can report.
 */
using UnityEngine;

namespace Analytic
{
    public enum AnalyticsEvents
    {
        PreloaderComplete,

        GDPRAccept,

        LevelStart,

        LevelComplete,

        LevelFailed,

        TutorialLevelStart,

        TutorialLevelComplete,

        EndlssStart,

        EndlssComplete,

        EndlssFailed,

        EndlssUnlocked,

        NoAdsBrandingPage,

        NoAdsSettings,

        NoAdsLevelEnd,

        ExtraBallUse,

        ReviveShow,

        ReviveClose,

        ReviveAccept,

        ErrorShon,

        IapPurchased,

        RateUs,

        CrosspromoClicked
    }

    /// <summary>
    /// Keys for the extra values an event can carry: a level number, a skin id or an error id.
    /// </summary>
    public enum AnalyticsParameters
    {
        LevelNumber,

        SkinId,

        ErrorId
    }
}

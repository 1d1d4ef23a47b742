/*
 * Enumerates the ad formats and the in-game places where an ad can be requested. Both enums are
 * plain name lists with no explicit values.
 */
using UnityEngine;

namespace ColorSpin.Advertisement
{
    public enum AdvertisementTypes
    {
        Banner,
        Interstitial,
        Video
    }

    public enum AdvertisementPlaces
    {
        Every3rdDeath,
        BeforeMainMenu,
        InMainMenu,
        ReviveOffer,
        FreeCar,
        FreePowerUp,
        DoubleCoins,

        DefaultBanner,
    }
}

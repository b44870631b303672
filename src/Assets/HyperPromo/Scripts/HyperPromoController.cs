/*
 * Picks promo popups in rotation and shows them. At load it downloads the promo list, caches it in
 * player prefs and resolves WhenInitialized. Showing a promo waits on that promise, takes the
 * active promo after the one shown last, and passes it to the popup. A null download keeps the
 * previously cached list.
 */
using System.Linq;
using Assets.Core.JellyTools.External_Utils.PlayerPrefs;
using Assets.HyperPromo.Scripts.Data;
using JellyTools.Extensions;
using JellyTools.Utils;
using RSG;
using UnityEngine;

namespace Assets.HyperPromo.Scripts
{
    public static class HyperPromoController
    {
        /// <summary>
        /// Starts from the list cached by an earlier run, or from an empty container when none is
        /// stored.
        /// </summary>
        private static readonly ClassPlayerPrefField<PromoContainer> SavedContainer =
            new ClassPlayerPrefField<PromoContainer>(CachePlayerPrefKey, PromoContainer.CreateEmptyContainer());

        private static readonly StringPlayerPrefField LastPromoUuid =
            new StringPlayerPrefField(LastPromoUuidPrefKey, string.Empty);

        /// <summary>
        /// Resolved once the download attempt finishes, whether or not it returned a list.
        /// </summary>
        public static IPromise WhenInitialized;

        private const string CachePlayerPrefKey = "promo_cache";
        private const string LastPromoUuidPrefKey = "last_promo_uuid";
        private const string PromoJsonUrl =
            "https://promo-data.example/PromoData.json";
        
        private const string CDNUrl = "https://cdn.promo-data.example/";
        private const string S3Url = "https://promo-data.example/";

        private static bool _isInit;

        public static string GetCdnContentUrl(PromoData promoData)
        {
            return CDNUrl + promoData.RelativeContentUrl;
        }

        [RuntimeInitializeOnLoadMethod]
        private static void Initialize()
        {
            var initPromise = new Promise();
            WhenInitialized = initPromise;
            
            GetLatestPromoContainer()
                .Done(container =>
                {
                    // Set before the null check, so the rotation also runs over the cached list
                    // when the download gave nothing.
                    _isInit = true;
                    
                    if (container != null)
                    {
                        SavedContainer.Value = container;
                        SavedContainer.SaveChanges();
                    }
                    
                    initPromise.Resolve();
                });
        }
        
        private static IPromise<PromoContainer> GetLatestPromoContainer()
        {
            return WWWUtil.LoadData<PromoContainer>(PromoJsonUrl, 15f, defaultValue: null);
        }

        public static void ShowPromo(Rect? displaySettings = null, int maxWidth = 400)
        {
            WhenInitialized.Done(() =>
            {
                var nextPromoData = GetNextPromoToShow();
                if (nextPromoData == null)
                {
                    return;
                }

                HyperPromoPopup.Show(nextPromoData, displaySettings, maxWidth);
            });
        }
    
        public static void HidePromo()
        {
            HyperPromoPopup.instance?.Hide();
        }

        public static PromoData GetNextPromoToShow()
        {
            // Before the download finishes there is nothing to rotate over.
            if (!_isInit)
            {
                return null;
            }
            
            var activePromos = SavedContainer.Value.GetActivePromos();

            // With no active promos the rotation resets, so the next list starts from its first
            // entry.
            if (activePromos.IsNullOrEmpty())
            {
                LastPromoUuid.Value = string.Empty;
                return null;
            }
            
            PromoData resultData = null;

            var lastPromoUuid = LastPromoUuid.Value;
            if (!string.IsNullOrEmpty(lastPromoUuid))
            {
                var lastPromoData = activePromos.FirstOrDefault(data => data.UUID == lastPromoUuid);
                if (lastPromoData != null)
                {
                    var indexOf = activePromos.IndexOf(lastPromoData);
                    // Wraps around: with active promos A, B, C and C shown last, index 2 gives (2
                    // + 1) % 3 = 0, so A comes next.
                    resultData = activePromos[(indexOf + 1)%activePromos.Count];
                }
            }

            // Covers both no previous promo and a previous promo that is no longer active; either
            // way the rotation restarts at the first active entry.
            if (resultData == null)
            {
                resultData = activePromos[0];
            }
            
            LastPromoUuid.Value = resultData.UUID;

            return resultData;
        }
    }
}

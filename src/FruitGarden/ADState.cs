/*
 * Reports whether each kind of ad is available for a page, and starts video playback, by querying
 * the native SDK that SDKManager exposes. The page-based checks first return false when ads are
 * removed, then return true in the Unity editor. Only on a device do they call the native method
 * of the same name, and any exception there reads as false. ShowVideo relies on hasVideo before it
 * sends a request through SDKManager.CallSDK.
 */
using UnityEngine;
using System;

namespace FruitGarden
{
    public static class ADState
    {
        /// <summary>
        /// Holds the page passed to the last successful ShowVideo; it stays empty until then and
        /// nothing here clears it.
        /// </summary>
        public static string CurrentVideoPage = string.Empty;

        public static bool _hasNative = false;
        public static bool _hasInterstitialGift = false;
        public static bool _hasVideo = false;
        public static bool _hasMore = false;
        public static bool _hasOffer = false;
        public static bool _hasBanner = false;
        /// <summary>
        /// With ads removed this returns false even in the editor, because the remove-ads check
        /// runs before the editor check.
        /// </summary>
        public static bool hasNative(string page)
        {
            if (InitScript.GetRemoveAds())
            {
                return false;
            }
            if (Application.isEditor)
            {
                return true;
            }
            try
            {
                // The page string is passed unchanged as the native argument; a missing manager or
                // a failing call lands in the catch and counts as unavailable.
                return AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall.CallStatic<bool>("hasNative", page);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool hasVideo(string page)
        {
            if (InitScript.GetRemoveAds())
            {
                return false;
            }
            if (Application.isEditor)
            {
                return true;
            }
            try
            {
                return AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall.CallStatic<bool>("hasVideo", page);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool hasInterstitialGift(string page)
        {
            if (InitScript.GetRemoveAds())
            {
                return false;
            }
            if (Application.isEditor)
            {
                return true;
            }
            try
            {
                return AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall.CallStatic<bool>("hasInterstitialGift", page);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the page-based checks, this and hasOffer skip the remove-ads flag, so they can
        /// still report true after ads are removed.
        /// </summary>
        public static bool hasMore()
        {
            if (Application.isEditor)
            {
                return true;
            }
            try
            {
                return AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall.CallStatic<bool>("hasMore");
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool hasOffer(int taskType, bool listMode)
        {
            if (Application.isEditor)
            {
                return true;
            }
            try
            {
                // taskType and listMode are passed to the native hasOffer call in that order.
                return AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall.CallStatic<bool>("hasOffer", taskType, listMode);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool hasBanner(string page)
        {
            if (InitScript.GetRemoveAds())
            {
                return false;
            }
            if (Application.isEditor)
            {
                return true;
            }
            try
            {
                return AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall.CallStatic<bool>("hasBanner", page);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when a video was available and the request was sent; any exception
        /// while building or sending it is logged and returns false.
        /// </summary>
        public static bool ShowVideo(string page)
        {
            try
            {
                if (hasVideo(page))
                {
                    SDKData data = new SDKData();
                    data.ID = 3;
                    data.stringValue = page;
                    // Set before CallSDK so the field already names this page while the request is
                    // handled.
                    CurrentVideoPage = page;
                    AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(data.ID, data));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
        }

        public static void Init()
        {
        }
    }
}

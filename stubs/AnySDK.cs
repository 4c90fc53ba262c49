// Stand-in for the AnySDK ad SDK: every ad type is supported; each call prints itself and reports its
// event to the listener by method name.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace anysdk
{
    public enum AdsType
    {
        AD_TYPE_BANNER,
        AD_TYPE_FULLSCREEN,
        AD_TYPE_REWARD
    }

    public class AnySDKAds
    {
        static AnySDKAds instance;
        MonoBehaviour listener;
        string method;

        public static AnySDKAds getInstance() => instance ??= new AnySDKAds();

        public void setListener(MonoBehaviour listener, string method)
        {
            this.listener = listener;
            this.method = method;
        }

        public bool isAdTypeSupported(AdsType adsType) => true;
        public void preloadAds(AdsType adsType, int index) => Report("preload", adsType, 0, "ads received");
        public void showAds(AdsType adsType, int index) => Report("show", adsType, 1, "ads shown");
        public void hideAds(AdsType adsType, int index) => Report("hide", adsType, 2, "ads dismissed");

        void Report(string action, AdsType adsType, int code, string msg)
        {
            Debug.Log("AnySDK: " + action + " " + adsType);
            Send(JsonConvert.SerializeObject(new { code, msg }));
        }

        // The SDK's native side hands its messages in here.
        public void Send(string message) => listener.gameObject.SendMessage(method, message);
    }

    public static class AnySDKUtil
    {
        public static Dictionary<string, string> stringToDictionary(string message) => JsonConvert.DeserializeObject<Dictionary<string, string>>(message);
    }
}

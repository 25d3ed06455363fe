// Stand-in for the Heyzap ads SDK (ad service, plain stand-in): fetch makes an ad available; show
// uses it up and reports "show", "hide" and, for the rewarded video, "incentivized_result_complete"
// to the display listener.
using System.Collections.Generic;

public class HeyzapAds
{
    public const int FLAG_NO_OPTIONS = 0;
    public static void start(string publisherId, int options) { }
}

public class HZAd<TAd>
{
    public delegate void AdDisplayListener(string adState, string adTag);
    static AdDisplayListener s_listener;
    static HashSet<string> s_available = new HashSet<string>();
    public static int shownCount;

    public static void setDisplayListener(AdDisplayListener listener) { s_listener = listener; }
    public static bool isAvailable(string tag) { return s_available.Contains(tag); }

    public static void fetch(string tag)
    {
        s_available.Add(tag);
        Report("available", tag);
    }

    public static void show(string tag)
    {
        if (!s_available.Remove(tag)) { Report("failed", tag); return; }
        shownCount++;
        UnityEngine.Debug.Log("Ads: " + typeof(TAd).Name + " shown (" + tag + ")");
        Report("show", tag);
        Report("hide", tag);
        if (typeof(TAd) == typeof(HZIncentivizedAd)) Report("incentivized_result_complete", tag);
    }

    static void Report(string state, string tag) { if (s_listener != null) s_listener(state, tag); }
}

public class HZInterstitialAd : HZAd<HZInterstitialAd> { }

public class HZIncentivizedAd : HZAd<HZIncentivizedAd> { }

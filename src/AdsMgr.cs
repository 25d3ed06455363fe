/*
 * Shows two kinds of ads through the ad SDK, an interstitial and a rewarded (incentivized) video,
 * both under the "default" tag. Start launches the SDK, registers a display listener for each kind
 * and prefetches one ad of each. Game flow calls AdEventOcurred: giving up shows an interstitial
 * and asking for a replay shows the rewarded video. A completed rewarded video spends one free
 * redo and sends the player back into the level through MenuFlowManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdsMgr : Singleton<AdsMgr>
{
    public enum e_adEvent
    {
        PLAY_VIDEO,
        GIVEUP,
    }

    public bool
    IsIncentivizedAvailable()
    {
        return HZIncentivizedAd.isAvailable("default");
    }

    void Start()
    {
        InitializeSingleton();

        // The SDK is started before the listeners are set and the ads are fetched. The two fetches
        // are what give the first AdEventOcurred an ad to show.
        HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        AddIncentivizedListener();
        AddInterstitialListener();
        HZInterstitialAd.fetch("default");
        HZIncentivizedAd.fetch("default");
    }
    private void AddIncentivizedListener()
    {
        HZIncentivizedAd.AdDisplayListener adListener = delegate (string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
                
            }
            if (adState.Equals("hide"))
            {
                
            }
            
            if (adState.Equals("click"))
            {
                
            }
            if (adState.Equals("failed"))
            {
                
            }
            if (adState.Equals("available"))
            {
                
            }
            if (adState.Equals("fetch_failed"))
            {
                
            }
            

            if (adState.Equals("incentivized_result_complete"))
            {
                // Spends one free redo but never goes below zero, so 2 becomes 1 and 0 stays 0.
                // Analytics gets m_redos before GotoIngameFromReplay increments it.
                Singleton<SaveData>.Get().m_freeRedos = Math.Max(0, Singleton<SaveData>.Get().m_freeRedos - 1);
                          
                Singleton<Analytics>.Get().LogRedo(true, Singleton<SaveData>.Get().m_redos, Singleton<SaveData>.Get().m_selectedLevel);

                Singleton<MenuFlowManager>.Get().GotoIngameFromReplay();

            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                
            }

            // This runs after every listener event, whatever its state. If no rewarded ad is
            // loaded, another is requested so the next PLAY_VIDEO has one to show.
            if (!HZIncentivizedAd.isAvailable("default"))
            {
                HZIncentivizedAd.fetch("default");
            }
        };

        HZIncentivizedAd.setDisplayListener(adListener);
    }

    private void AddInterstitialListener()
    {
        HZInterstitialAd.AdDisplayListener adListener = delegate (string adState, string adTag)
        {
            if (adState.Equals("show"))
            {
                
            }
            if (adState.Equals("hide"))
            {
                
            }
            
            if (adState.Equals("click"))
            {
                
            }
            if (adState.Equals("failed"))
            {
                
            }
            if (adState.Equals("available"))
            {
                
            }
            if (adState.Equals("fetch_failed"))
            {
                
            }
            
            if (adState.Equals("audio_starting"))
            {
                
            }
            if (adState.Equals("audio_finished"))
            {
                
            }

            // Uses the same refetch rule as the rewarded listener, keeping an interstitial ready
            // for the next GIVEUP.
            if (!HZInterstitialAd.isAvailable("default"))
            {
                HZInterstitialAd.fetch("default");
            }
        };

        HZInterstitialAd.setDisplayListener(adListener);
    }

    /// <summary>
    /// An ad is shown only when one of the needed kind is already loaded; otherwise the event is
    /// dropped. So a PLAY_VIDEO with nothing loaded starts no replay.
    /// </summary>
    public void AdEventOcurred(e_adEvent adEvent)
    {
        switch(adEvent)
        {
            case e_adEvent.GIVEUP:
                if(HZInterstitialAd.isAvailable("default"))
                    HZInterstitialAd.show("default");
            break;    
            case e_adEvent.PLAY_VIDEO:
                if(HZIncentivizedAd.isAvailable("default"))
                    HZIncentivizedAd.show("default");
            break;
        }
        
    }
}

/*
 * Reports game screens and events to Google Analytics through the GoogleAnalyticsV3 component on
 * the same GameObject. It starts a session in Awake, and in OnDestroy it dispatches pending hits
 * before stopping the session. Each logging method does nothing when that component is missing.
 */
using UnityEngine;

public class Analytics : Singleton<Analytics>
{
	private GoogleAnalyticsV3 googleAnalytics;
	
	public enum screens_e
	{
		MAIN_MENU,
		PRE_PLAY,
		REPLAY,
		PLAY,
		GAME_OVER,
	}

	void Awake()
	{
		InitializeSingleton();
		googleAnalytics = GetComponent<GoogleAnalyticsV3>();
		googleAnalytics.StartSession();
    }

    void OnDestroy()
    {
		googleAnalytics.DispatchHits();
		googleAnalytics.StopSession();
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	public void LogScreen(screens_e screen)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogScreen(screen.ToString());
		}
	}

	public void LogScreenLevel(screens_e screen, int level)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogScreen(screen.ToString() +" "+level);
		}
	}

	private void LogGameOver(int retries, int level, int prize)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogEvent("GameOver","GO level"+level,"prize "+prize, retries);
		}
	}

	public void LogExit(bool givenUp, int retries, int level, float progressReached)
	{
		if (googleAnalytics)
		{
			// Progress is scaled to tenths and truncated, so LogExit(true, 2, 3, 0.75f) sends
			// category Exit_Fail, action ELevel3, label progress7 and value 2.
			googleAnalytics.LogEvent("Exit_"+(givenUp?"Fail":"Ok"),"ELevel"+level,"progress"+(int)(progressReached*10.0f), retries);
		}
	}

	public void LogRedo(bool bAd, int retries, int level)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogEvent("GivenUp","GU level"+level,(bAd?"ad":"buy"), retries);
		}
	}
}

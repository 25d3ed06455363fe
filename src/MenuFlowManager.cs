/*
 * Moves the player between the game's screens by toggling objects held in ConfigData: level menu,
 * pre-play panel, in-game view, replay prompt, finish panel and shop. Most transitions also play a
 * click sound, log the screen to Analytics and set the HUD state. SaveData carries the selected
 * level and redo counters between steps. NotesLauncher.m_bPausedNotes is raised while the pre-play
 * panel is up and cleared on return to the menu. The usual path is ClickedLevelButton, then
 * GotoIngame, then either GotoFinish and ExitGame or the replay methods.
 */
using UnityEngine;

public class MenuFlowManager : Singleton<MenuFlowManager> {
	
	void Awake () {
		InitializeSingleton();
	}
	
	void Start () {
	
	}
	
	// play level methods
	public void GotoIngame()
	{
        Singleton<ConfigData>.Get().m_soundsMgr.SoundEvent((int)SoundsMgr.e_SoundEvents.CLICK_BUTTON);
		Singleton<ConfigData>.Get().m_scrLevelMenu.gameObject.SetActive(false);
		Singleton<ConfigData>.Get().m_ingame.SetActive(true);

		if(Singleton<ConfigData>.Get().m_sequencer == null)
		{
			Debug.LogError("sequencer null 2");
		}

		// Midi speed comes from the selected level's config and is set before that level's song is
		// loaded. The ball viewer is initialised after both.
		Singleton<ConfigData>.Get().m_sequencer.SetMidiSpeed(Singleton<ConfigData>.Get().m_levelsConf[Singleton<SaveData>.Get().m_selectedLevel].midiSpeed);
		Singleton<ConfigData>.Get().m_sequencer.LoadSong(Singleton<SaveData>.Get().m_selectedLevel);
		Singleton<ConfigData>.Get().m_ingame.GetComponent<BallViewer>().InitViewer();

		Singleton<ConfigData>.Get().m_scrPlay.gameObject.SetActive(false);
        Singleton<Analytics>.Get().LogScreenLevel(Analytics.screens_e.PLAY, Singleton<SaveData>.Get().m_selectedLevel);
        Singleton<Hud>.Get().SetHudState(Hud.Hud_states.HUD_INGAME);

		// Play starts with the game time modifier at half.
		Singleton<ConfigData>.Get().m_sequencer.SetGameTimeModifier(0.5f);
	}

    public void GotoMenuFromPlay() 
    {
        Singleton<ConfigData>.Get().m_soundsMgr.SoundEvent((int)SoundsMgr.e_SoundEvents.CLICK_BACK);
		Singleton<ConfigData>.Get().m_scrPlay.gameObject.SetActive(false);
		Singleton<ConfigData>.Get().m_scrLevelMenu.gameObject.SetActive(true);
        Singleton<Analytics>.Get().LogScreen(Analytics.screens_e.MAIN_MENU);
		NotesLauncher.m_bPausedNotes = false;
    }

	public void ClickedLevelButton(int level)
	{
		// The button's level is 1-based while m_selectedLevel is 0-based. Button 3 maps to level 2
		// and is accepted only when the last unlocked level is 2 or more. A locked button does
		// nothing, not even a sound.
		if(level-1 <= Singleton<SaveData>.Get().GetLastUnlockedLevel())
		{
            Singleton<ConfigData>.Get().m_soundsMgr.SoundEvent((int)SoundsMgr.e_SoundEvents.CLICK_BUTTON);
			Singleton<SaveData>.Get().m_selectedLevel = level-1;
			// Both redo counters restart for each newly chosen level.
			Singleton<SaveData>.Get().m_redos = 0;
			Singleton<SaveData>.Get().m_freeRedos = 0;
			Singleton<ConfigData>.Get().m_scrPlay.gameObject.SetActive(true);
            Singleton<Analytics>.Get().LogScreenLevel(Analytics.screens_e.PRE_PLAY, Singleton<SaveData>.Get().m_selectedLevel);
			NotesLauncher.m_bPausedNotes = true;
		}
	}

    // replay methods

    public void GotoIngameFromReplay()
    {
        Singleton<ConfigData>.Get().m_soundsMgr.SoundEvent((int)SoundsMgr.e_SoundEvents.CLICK_BUTTON);
        // Each return from the replay prompt counts as one redo. Unpausing the sequencer continues
        // the level where it stopped.
        Singleton<SaveData>.Get().m_redos++;
		Singleton<ConfigData>.Get().m_sequencer.m_bPausedGame = false;
        Singleton<ConfigData>.Get().m_scrReplay.gameObject.SetActive(false);
        Singleton<Analytics>.Get().LogScreenLevel(Analytics.screens_e.PLAY, Singleton<SaveData>.Get().m_selectedLevel);
        Singleton<Hud>.Get().SetHudState(Hud.Hud_states.HUD_INGAME);
    }

    public void GotoReplayFromIngame()
    {   
        Singleton<ConfigData>.Get().m_scrReplay.SetActive(true);
        Singleton<Analytics>.Get().LogScreenLevel(Analytics.screens_e.REPLAY, Singleton<SaveData>.Get().m_selectedLevel);
        Singleton<Hud>.Get().SetHudState(Hud.Hud_states.HUD_MENU);
    }

    public void GotoExitFromReplay()
    {
        Singleton<ConfigData>.Get().m_soundsMgr.SoundEvent((int)SoundsMgr.e_SoundEvents.CLICK_BACK);
        Singleton<ConfigData>.Get().m_scrReplay.gameObject.SetActive(false);
        BallViewer.m_instance.gameObject.SetActive(false);
        // ExitGame(true) marks the exit as coming from the replay prompt in analytics. The give-up
        // interstitial is requested last, once the menu is back.
        ExitGame(true);
        NotesLauncher.m_bPausedNotes = false;
        Singleton<AdsMgr>.Get().AdEventOcurred(AdsMgr.e_adEvent.GIVEUP);
    }

    // finish methods
    public void GotoFinish()
    {
		Singleton<ConfigData>.Get().m_scrFinish.gameObject.SetActive(true);
        Singleton<Hud>.Get().SetHudState(Hud.Hud_states.HUD_MENU);
    }

    public void ExitGame(bool bFromReplay = false)
    {
        Singleton<ConfigData>.Get().m_soundsMgr.SoundEvent((int)SoundsMgr.e_SoundEvents.CLICK_BUTTON);
        BallViewer.m_instance.m_ingame.SetActive(false);
        Singleton<ConfigData>.Get().m_scrLevelMenu.gameObject.SetActive(true);
        Singleton<ConfigData>.Get().m_scrFinish.gameObject.SetActive(false);
        Singleton<Analytics>.Get().LogScreen(Analytics.screens_e.MAIN_MENU);
        NotesLauncher.m_bPausedNotes = false;
        // The exit log carries the redo count, the selected level and that level's stored
        // progression.
        Singleton<Analytics>.Get().LogExit(bFromReplay, Singleton<SaveData>.Get().m_redos, Singleton<SaveData>.Get().m_selectedLevel, Singleton<SaveData>.Get().GetProgressionLevels(Singleton<SaveData>.Get().m_selectedLevel));
    }

    // shop
    public void GotoShop()
    {
        Singleton<ConfigData>.Get().m_soundsMgr.SoundEvent((int)SoundsMgr.e_SoundEvents.CLICK_BUTTON);
        Singleton<ConfigData>.Get().m_scrShop.SetActive(true);
    }

    public void CloseShop()
    {
        Singleton<ConfigData>.Get().m_soundsMgr.SoundEvent((int)SoundsMgr.e_SoundEvents.CLICK_BACK);
        Singleton<ConfigData>.Get().m_scrShop.SetActive(false);
    }
}

/*
 * Runs the main-menu background. On enable it sets up the shared sequencer, loads the song of the
 * last unlocked level, resets its time, and plays each hit ball through the synth, while Update
 * keeps calling PlaySong. Scores from the online manager arrive through OnGetScoreEvent, which
 * only stores them and, for level 0, raises a flag. The next Update in which the button panel is
 * active restarts the panel and rebuilds the friend pointers. On disable it unsubscribes from ball
 * hits and pauses the sequencer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour , IEditorInitialized 
{
	[HideInInspector]
	public GameObject m_buttons = null;
	[HideInInspector]
	public GameObject m_pointers = null;
	[HideInInspector]
	public GameObject m_userPointer = null;

	public Sequencer m_sequencer;

	bool m_bReset = false;
	Dictionary <string,float > m_lastScore;
	int m_lastLevel;
	public void EditorInitialize()
	{
	}

	public void Start()
	{
		// The score handler is attached once in Start and not removed in OnDisable, so scores that
		// arrive while the menu is disabled are still stored.
		Singleton<OnlineMgr>.Get().m_parse.m_onGetScore += OnGetScoreEvent;
	}

	public void OnEnable()
	{
		Singleton<ConfigData>.Get().m_sequencer .SetMidiSpeed(1.2f);
		Singleton<ConfigData>.Get().m_sequencer .SetGameTimeModifier(0.5f);
		Singleton<ConfigData>.Get().m_sequencer.LoadSong(Singleton<SaveData>.Get().GetLastUnlockedLevel());
		Singleton<ConfigData>.Get().m_sequencer.m_fGameTime = 0;
		// This subscription is paired with the removal in OnDisable, so the handler is attached
		// once per enable.
		Singleton<ConfigData> .Get ().m_sequencer.OnBallHit += OnBallHit;
	}
	public void OnBallHit(int ballIndex, bool bOk)
	{
		Singleton<ConfigData>.Get().m_synth.PlayBall( Singleton<ConfigData>.Get().m_sequencer.m_balls[ballIndex] );
	}
	public void OnDisable()
	{
		Singleton<ConfigData>.Get().m_sequencer.OnBallHit -= OnBallHit;
		Singleton<ConfigData>.Get().m_sequencer .m_bPausedGame = true ;
	}

	public void Update()
	{
		// The flag is cleared whether or not the panel is active, so a reset requested while the
		// buttons are hidden is dropped.
		if ( m_bReset )
		{
			if ( m_buttons.activeSelf )
			{
				ResetButtons();
				if ( m_lastLevel == 0 )
				{
					OnFriendsUpdateEvent( m_lastLevel, Singleton<OnlineMgr>.Get().m_facebook.m_idsNames, Singleton<OnlineMgr>.Get().m_facebook.m_idsTexture );
				}
			}
			m_bReset = false;
		}
		Singleton<ConfigData>.Get().m_sequencer .PlaySong ();
	}

	public void ResetButtons()
	{
		// Turning the panel off and on again makes Unity call OnDisable and OnEnable on its
		// children, which refreshes them.
		m_buttons.SetActive( false );
		m_buttons.SetActive( true );
	}

	public void OnFriendsUpdateEvent(int level, Dictionary<string,string> idsNames, Dictionary<string,Texture2D> idsTexture)
	{
		Debug.Log("OnFriendsUpdateEvent");
		int nChildCount = m_pointers .transform.childCount ;
		// Destroy takes effect at the end of the frame, so child indices stay stable while this
		// loop is running.
		for ( int i = 0 ; i < nChildCount ; ++i )
		{
			if ( m_pointers.transform.GetChild(i).gameObject != m_userPointer )
			{
				Destroy( m_pointers.transform.GetChild(i).gameObject );
			}
		}
		foreach ( KeyValuePair<string,float> pair in m_lastScore )
		{
			// The player's own score gets no new pointer; m_userPointer was kept by the loop
			// above.
			if ( pair.Key.Equals ( FB.UserId ) )
			{
			}
			else
			{
				// Only friends whose texture is known get a pointer.
				if ( idsTexture.ContainsKey( pair.Key ) )
				{
					Debug.Log("OnFriendsUpdateEvent " + pair.Key + "  " + pair.Value );
					GameObject goPointer = (GameObject) Instantiate( Resources.Load ( "prefabs/FriendPointer" ) );
					goPointer.transform.SetParent ( m_pointers.transform );
					goPointer.transform.SetAsFirstSibling();
					FriendPointer friendPointer = goPointer.GetComponent<FriendPointer>();
					// The score is truncated to an int; for example, 12.7 becomes 12.
					friendPointer.SetFriendInfo( (int) (pair.Value), idsTexture.ContainsKey( pair.Key ) ? idsTexture[ pair.Key ] : null );
				}
			}
		}
	}

	public void OnGetScoreEvent( Dictionary<string,float> scores, int level )
	{
		m_lastScore = scores;
		m_lastLevel = level;
		Debug.Log("OnGetScoreEvent scores : " + scores.Count );
		if ( level == 0 )
		{
			m_bReset = true;
		}
	}
}

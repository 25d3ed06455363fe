/*
 * Shows gold, remaining redos, song progress and level points on a singleton HUD that has two
 * states: menu, which shows only gold, and in-game, which shows every widget. SetHudState switches
 * which widgets are active and records the state. Update then polls the ConfigData and SaveData
 * singletons each frame and rewrites a widget only when its cached value has changed. Awake sets
 * every cache to -1, so the first poll writes each visible text.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hud : Singleton<Hud>, IEditorInitialized
{
	[SerializeField]
	private Text m_textLifes;
	[SerializeField]
	private Text m_textGold;
	[SerializeField]
	private Image m_progress;
	[SerializeField]
	private Text m_textPoints;
	[SerializeField]
	private GameObject m_goldImg;
	[SerializeField]
	private GameObject m_redoImg;
	[SerializeField]
	private GameObject m_pointsImg;

	int m_lifes;
	float m_fProgress;
	int m_gold;
	int m_points;

	public enum Hud_states
	{
		HUD_INGAME,
		HUD_MENU
	}

	Hud_states m_hudState;

	/// <summary>
	/// Returns the ScaleAnimation on the redo image when bLifes is true, and otherwise the one on
	/// the lives text.
	/// </summary>
	public ScaleAnimation GetScaleAnimation(bool bLifes, bool bLifesText)
	{
		if (bLifes)
			return m_redoImg.GetComponent<ScaleAnimation>();

		return m_textLifes.GetComponent<ScaleAnimation>();
	}

	public void EditorInitialize()
	{
	}

	void Awake()
	{
		m_hudState = Hud_states.HUD_MENU;
		m_gold = -1;
		m_lifes = -1;
		m_fProgress = -1;
		m_points = -1;
		InitializeSingleton();
	}

	private void Start()
	{
		// Awake only stores the menu state, so this call is what actually hides the in-game
		// widgets before the first frame.
		SetHudState( Hud_states.HUD_MENU );
	}

	public void SetHudState( Hud_states hudState )
	{
		switch ( hudState )
		{
			case Hud_states.HUD_INGAME:
				m_goldImg.SetActive(true);
				m_textGold.gameObject.SetActive(true);
				m_redoImg.SetActive(true);
				m_textLifes.gameObject.SetActive(true);
				// The active flag is set on the progress image's parent, so the bar's container is
				// shown or hidden together with the fill.
				m_progress.transform.parent.gameObject.SetActive(true);
				m_textPoints.gameObject.SetActive(true);
				m_pointsImg.SetActive(true);
				break;
			case Hud_states.HUD_MENU:
				m_goldImg.SetActive(true);
				m_textGold.gameObject.SetActive(true);
				m_redoImg.SetActive(false);
				m_textLifes.gameObject.SetActive(false);
				m_progress.transform.parent.gameObject.SetActive(false);
				m_textPoints.gameObject.SetActive(false);
				m_pointsImg.SetActive(false);
				break;
		}
		m_hudState = hudState;
	}

	private void Update()
	{
		switch ( m_hudState )
		{
			case Hud_states.HUD_INGAME:
			{
				// Remaining redos are the selected level's configured free redos minus SaveData's
				// m_freeRedos; for example, 3 configured and 1 recorded shows 2.
				int lifes = Singleton<ConfigData>.Get().m_levelsConf[Singleton<SaveData>.Get().m_selectedLevel].freeRedos-Singleton<SaveData>.Get().m_freeRedos;
				float progress = Singleton<ConfigData>.Get().m_sequencer.GetProgress();


				if ( m_lifes != lifes )
				{
					m_lifes = lifes;
					m_textLifes.text = "" + m_lifes;
				}

				// The exact float comparison works because both values come from the same
				// sequencer call, so any change in progress updates the fill.
				if ( m_fProgress != progress )
				{
						m_fProgress = progress;
						m_progress.fillAmount = m_fProgress;
				}

				if ( m_gold != Singleton<SaveData>.Get().m_money )
				{
					m_gold = Singleton<SaveData>.Get().m_money;
					m_textGold.text = "" + m_gold;
				}

				if ( m_points !=  Singleton<SaveData>.Get().m_levelPoints )
				{
					m_textPoints.text = "" +  Singleton<SaveData>.Get().m_levelPoints;
					m_points = Singleton<SaveData>.Get().m_levelPoints;
				}
			}

			break;
			case Hud_states.HUD_MENU:
			{
				// In the menu only gold is polled, so the other caches keep their last in-game
				// values until the HUD returns to the in-game state.
				if ( m_gold != Singleton<SaveData>.Get().m_money )
				{
					m_gold = Singleton<SaveData>.Get().m_money;
					m_textGold.text = "" + m_gold;
				}
			}
			break;
		}
	}
}

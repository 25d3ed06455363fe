/*
 * Holds the player's per-level progression, prize bitmasks and money, stores them in PlayerPrefs
 * and merges them with the cloud user record. Awake loads the local values and subscribes
 * SynchUser to the online manager's user synchronisation. Save writes the values back and queues a
 * SYNC_USER action. Progression is a per-level fraction derived from points and note counts, and
 * the last unlocked level follows from which levels have any progression. Menu and ads code also
 * keep the selected level and redo counters here.
 */
using System;
using UnityEngine;
using Parse;


public class SaveData : Singleton<SaveData>, IEditorInitialized {
    public const int MAX_LEVELS = 29;
	[HideInInspector]
	public ResponseCurve m_pointsToStars = new ResponseCurve();

	[NonSerialized]
	public int m_selectedLevel;
	[NonSerialized]
	public int m_levelPoints;

	private int m_lastUnlockedLevel;

	[NonSerialized]
	public int m_money;
	[NonSerialized]
	public int m_lifes;
	[NonSerialized]
	public int m_redos;
	[NonSerialized]
	public int m_freeRedos;

    [NonSerialized]
    public int[] m_PrizesDone = new int[ConfigData.NLEVELS];


	private float[] m_fProgressionLevels;
    [HideInInspector]
    public int[] m_nNotesLevel;

	public void EditorInitialize()
    {
    }
	
	void Start () {
        
	}

    void Awake()
    {
		// The array must exist before Load fills it. NLEVELS sets how many levels are stored and
		// synced.
		m_fProgressionLevels = new float[ConfigData.NLEVELS];
        Load();
        InitializeSingleton();
        Singleton<OnlineMgr>.Get().m_parse.m_synchronizeUser += SynchUser;
    }

	public float NormalizePoints(int level, int points)
	{
		// Points over ball count, times 0.1: 50 points on a 100-ball level gives 0.05.
		// DeNormalizeToPoints reverses this.
		return (float) points / (float)GetLevelBallsCount(level) * 0.1f;
	}

	public int DeNormalizeToPoints(int level, float progression = -1)
	{
		// A progression of -1 means use the stored value. Otherwise 0.05 on a 100-ball level gives
		// back 0.05 * 100 * 10 = 50 points.
		if(progression == -1)
		{
			return DeNormalizeToPoints(level, GetProgressionLevels(level));
		}
		else
		{
			return (int) (progression * GetLevelBallsCount(level) * 10);
		}
	}

	public int GetLevelBallsCount(int index)
	{
		return m_nNotesLevel[index];
	}

	public int GetStarLevels(int index)
	{
		return (int) m_pointsToStars.GetValue(m_fProgressionLevels[index]);
	}

	public float GetProgressionLevels(int index)
	{
		return m_fProgressionLevels[index];
	}

	public void SetProgressionLevels(int index, float progression)
	{
		m_fProgressionLevels[index] = progression;

		ReacalculateLastUnlockedLevel();
	}

    public bool IsPrizeGiven(int level, int prizeId)
    {
        return ((m_PrizesDone[level] & (1 << prizeId))!=0);
    }

    public void SetPrizeGiven(int level, int prizeId)
    {
        
        // Sets bit prizeId in the level's mask, so prize 3 adds 8. Masking with 31 keeps the shift
        // within an int.
        m_PrizesDone[level] = m_PrizesDone[level] | (1 << (prizeId & 31));
    }

	private void ReacalculateLastUnlockedLevel()
	{
		for(int i = 0; i < ConfigData.NLEVELS; i++ )
		{
			// The first level with zero progression is the last unlocked one, so progressions 0.3,
			// 0.5, 0 give 2. If no level is at zero, the last level is unlocked.
			if(m_fProgressionLevels[i] == 0)
			{
				m_lastUnlockedLevel = i;
				return;
			}
		}

		m_lastUnlockedLevel = ConfigData.NLEVELS - 1;
	}

	public int GetLastUnlockedLevel()
	{
		// Clamped to MAX_LEVELS - 1, which is 28, whatever NLEVELS is.
		return Mathf.Min(MAX_LEVELS - 1, m_lastUnlockedLevel);
	}

	public void Save()
	{
		for(int i = 0; i < ConfigData.NLEVELS; i++ )
        {
			PlayerPrefs.SetFloat("progress" + i, m_fProgressionLevels[i]);
            PlayerPrefs.SetInt("prize" + i, m_PrizesDone[i]);
        }

        PlayerPrefs.SetInt("m_money", m_money);
        
        Singleton<OnlineMgr>.Get().EnqueAction(OnlineMgr.s_onlineAction.e_action.SYNC_USER, 0, 0);
	}

    public void Load()
    {
		for(int i = 0; i < ConfigData.NLEVELS; i++ )
        {
			m_fProgressionLevels[i] = PlayerPrefs.GetFloat("progress" + i);
            m_PrizesDone[i] = PlayerPrefs.GetInt("prize" + i);
        }
            
        // Money missing from PlayerPrefs keeps its current value, while missing progress and
        // prizes read as 0.
        m_money = PlayerPrefs.GetInt("m_money", m_money);

		ReacalculateLastUnlockedLevel();
    }

    public void SynchUser(ParseUser currentUser)
    {
		for(int i = 0; i < ConfigData.NLEVELS; i++ )
        {
			// Syncing stops at the first level that has neither a cloud value nor local progress,
			// so the levels after it are left untouched.
			if(!currentUser.ContainsKey("l"+(i+1)) && m_fProgressionLevels[i]==0)
                break;
            
			if(currentUser.ContainsKey("l"+(i+1)) && m_fProgressionLevels[i] == currentUser.Get<float>("l"+(i+1)))
            {
            }
			else if(!currentUser.ContainsKey("l"+(i+1)) || m_fProgressionLevels[i] > currentUser.Get<float>("l"+(i+1)))
            {
				// The higher progression wins. A local value above the cloud one, or with no cloud
				// one, is written up and its score is queued; otherwise the cloud value replaces
				// the local one.
				currentUser["l"+(i+1)] = m_fProgressionLevels[i];
                
				Singleton<OnlineMgr>.Get().EnqueAction(OnlineMgr.s_onlineAction.e_action.SETSCORE, i+1, m_fProgressionLevels[i]);
	        }
	        else
	        {
				m_fProgressionLevels[i] = currentUser.Get<float>("l"+(i+1));
	        }

            if(currentUser.ContainsKey("p" + (i+1)) && m_PrizesDone[i]==currentUser.Get<int>("p" + (i+1)))
            {
            }
            else {
                // Prize bitmasks are merged by OR when either side has one, so a cloud value is
                // also copied down onto a zero local one.
                if(m_PrizesDone[i]!=0 || currentUser.ContainsKey("p" + (i+1)))
                {
                    if(currentUser.ContainsKey("p" + (i+1)))
                        m_PrizesDone[i] |= currentUser.Get<int>("p" + (i+1));

                    currentUser["p" + (i+1)] = m_PrizesDone[i];
                }
            }

        }
		// Recomputed because progressions may just have been replaced, and the "l0" check below
		// reads the result.
		ReacalculateLastUnlockedLevel();

		// Key "l0" holds the last unlocked level and is only ever raised, with a score queued
		// under index 0.
		if(!currentUser.ContainsKey("l" + 0) || GetLastUnlockedLevel() > currentUser.Get<float>("l"+0))
        {
			currentUser["l" + 0] = (float) GetLastUnlockedLevel();

			Singleton<OnlineMgr>.Get().EnqueAction(OnlineMgr.s_onlineAction.e_action.SETSCORE, 0, GetLastUnlockedLevel());
        }

        // The larger money amount wins. When the local amount is equal or lower, the cloud amount
        // is copied down.
        if(!currentUser.ContainsKey("money") || m_money > currentUser.Get<int>("money"))
        {
            currentUser["money"] = m_money;
        }
        else
        {
            m_money = currentUser.Get<int>("money");
        }

		ReacalculateLastUnlockedLevel();
    }

}

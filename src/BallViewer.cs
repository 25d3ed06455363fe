/*
 * Drives a level's play field from the sequencer's ball list. Update takes balls from a pool of 15
 * objects in order once they are within six seconds of game time, and calls the finish screen when
 * the last ball is judged. The sequencer calls OnBallHit for each judged tap; it slows game time
 * near the end, plays the ball's notes or handles a miss, shows a pooled hit effect, adds points
 * and returns the ball to the pool. InitViewer must run before play to subscribe to OnBallHit and
 * compute the hit distance; OnDisable unsubscribes and clears every shown ball.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class BallViewer : MonoBehaviour
{

	public static BallViewer m_instance;

	public static Vector3 TargetPositionLeft;
	public static Vector3 TargetPositionRight;
	
	/// <summary>
	/// Size of m_activeBalls, whose slots are indexed by the ball's position in the sequencer's
	/// list.
	/// </summary>
	const int MAX_BALLS = 2000;

	public GameObject m_levelMenu;
	public GameObject m_ScrReplay;
	public GameObject m_ingame;
	/// <summary>
	/// Inactive ball objects; when empty, Update waits for a ball to be returned before showing
	/// more.
	/// </summary>
	Stack<GameObject> m_ballsPool;
	public LimitedPool<ILimitedPoolObj> m_HitOkPool;
	public LimitedPool<ILimitedPoolObj> m_HitWrongPool;

	GameObject[] m_activeBalls;

	/// <summary>
	/// Index of the last ball taken for display, -1 when none; balls after it are still to come.
	/// </summary>
	int m_ballsActiveIndex;
	/// <summary>
	/// Game time of the previous scored hit, or -1 when the next hit counts as a first hit.
	/// </summary>
	float m_fLastHitTime;

	public float m_fDistanceHit;

	// Use this for initialization
	void Awake()
	{		
		m_levelMenu = Singleton<ConfigData>.Get().m_scrLevelMenu.gameObject;
		m_ScrReplay = Singleton<ConfigData>.Get().m_scrReplay.gameObject;
		m_ingame = Singleton<ConfigData>.Get().m_ingame;
		m_instance = this;

		// Both targets sit 229 units above the bottom edge of the orthographic camera, 250 units
		// either side of centre.
		TargetPositionLeft = new Vector2(-250,-Camera.main.orthographicSize + 229);
		TargetPositionRight = new Vector2(250,-Camera.main.orthographicSize + 229);

		if(transform.FindChild("BorderBall1"))
		{
			transform.FindChild("BorderBall1").position = TargetPositionLeft;
			transform.FindChild("BorderBall2").position = TargetPositionRight;
		}
		InitPools();
	}

	void InitPools()
	{
		m_ballsPool = new Stack<GameObject>();
		m_HitOkPool = new LimitedPool<ILimitedPoolObj>();
		m_HitWrongPool = new LimitedPool<ILimitedPoolObj>();

		m_ballsActiveIndex = -1;
		
		m_activeBalls = new GameObject[MAX_BALLS];

		// generate balls
		for (int i = 0; i < 15; i++)
		{
			GameObject ball = Instantiate(Resources.Load("prefabs/BallPrefab")) as GameObject;
			ball.transform.position = new Vector3(-2000, -2000, -2000);
			ball.transform.parent = Singleton<ConfigData>.Get().m_ingame.transform;
			ball.SetActive(false);
			m_ballsPool.Push(ball);
		}

		for (int i = 0; i < 10; i++)
		{
			GameObject okHit = Instantiate(Resources.Load("prefabs/HitOk")) as GameObject;
			okHit.transform.position = new Vector3(-2000, -2000, -2000);
			okHit.transform.SetParent(m_ingame.transform);
			okHit.SetActive(false);
			m_HitOkPool.Push(okHit.GetComponent<Hit>());
		}

		for (int i = 0; i < 5; i++)
		{
			GameObject wrongHit = Instantiate(Resources.Load("prefabs/HitWrong")) as GameObject;
			wrongHit.transform.position = new Vector3(-2000, -2000, -2000);
			wrongHit.transform.parent = m_ingame.transform;
			wrongHit.SetActive(false);
			m_HitWrongPool.Push(wrongHit.GetComponent<Hit>());
		}
	}

	void OnDisable()
	{
		m_ballsActiveIndex = -1;
		// Removes the handler added in InitViewer so a later InitViewer does not register it
		// twice.
		Singleton<ConfigData>.Get().m_sequencer.OnBallHit -=new Sequencer.OnBallHitDelegate(OnBallHit);
		QuitActiveBalls();
	}


	public void InitViewer()
	{
		m_ingame = gameObject;
		// Hit distance in units: the hit time window times the level's speed.
		m_fDistanceHit = ConfigData.TIME_DISTANCE_HIT*Singleton<ConfigData>.Get().m_levelsConf[Singleton<SaveData>.Get().m_selectedLevel].unitsPerSecond;
		
		Singleton<ConfigData>.Get().m_sequencer.OnBallHit +=new Sequencer.OnBallHitDelegate(OnBallHit);
		m_fLastHitTime = -1;
		Singleton<SaveData>.Get().m_levelPoints = 0;
	}

	/// <summary>
	/// The expected time is the previous hit plus the gap between this ball and the one before; the
	/// score is clamp(1.01 − |expected − now|, 0, 1) cubed. E.g. 0.2 s off gives 0.81³ ≈ 0.53,
	/// which OnBallHit turns into 5 points. A first hit expects now, so it scores 1. Unless this is
	/// a first hit, hitBallIndex must be at least 1.
	/// </summary>
	public float GetHitPoints(int hitBallIndex)
	{
		float fPreviousHit = (m_fLastHitTime==-1)? 
		Singleton<ConfigData>.Get().m_sequencer.m_fGameTime :
		m_fLastHitTime + 
		(Singleton<ConfigData>.Get().m_sequencer.m_balls[hitBallIndex].fTimeToPlay - Singleton<ConfigData>.Get().m_sequencer.m_balls[hitBallIndex-1].fTimeToPlay);
		 
		m_fLastHitTime = Singleton<ConfigData>.Get().m_sequencer.m_fGameTime;

		float fOut = Mathf.Clamp(1.01f - Mathf.Abs(fPreviousHit-Singleton<ConfigData>.Get().m_sequencer.m_fGameTime)/1f, 0.0f, 1.0f);

		return fOut*fOut*fOut;
	}


	// Update is called once per frame
    void Update()
    {
        // Balls become active in order once they are six seconds ahead of game time; the loop
        // stops at the first ball that is not due yet or when the pool is empty, so no ball still
        // to play is skipped.
        for (int i = m_ballsActiveIndex + 1; i <Singleton<ConfigData>.Get().m_sequencer.m_balls.Count; ++i)
		{
            if(Singleton<ConfigData>.Get().m_sequencer.m_balls[i].fTimeToPlay <= Singleton<ConfigData>.Get().m_sequencer.m_fGameTime + 6 
				&& m_ballsPool.Count > 0)
			{
                m_ballsActiveIndex = i;
                // A ball already judged by an early tap is not shown.
                if (i <= Singleton<ConfigData>.Get().m_sequencer.GetLastBallIndex())
                    continue;
                m_activeBalls[i] = m_ballsPool.Pop();
                m_activeBalls[i].GetComponent<BallComponent>().m_ball = Singleton<ConfigData>.Get().m_sequencer.m_balls[i];
                m_activeBalls[i].SetActive(true);
            }
            else
            {
                break;
            }
		}

        // Ends the level once the sequencer's last judged ball is the final one in the list.
        if (Singleton<ConfigData>.Get().m_sequencer.GetLastBallIndex() >= Singleton<ConfigData>.Get().m_sequencer.m_balls.Count - 1)
        {
            Singleton<MenuFlowManager>.Get().GotoFinish();
        }
    }

    /// <summary>
    /// World position of a touch that began this frame (the last one found), else a mouse click,
    /// else the target for a pressed arrow key; Vector2.zero when there is no input.
    /// </summary>
    Vector2 HitPosition()
    {
        Vector2 position = Vector2.zero;
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if(Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    position = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
                }
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            position = TargetPositionLeft;
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            position = TargetPositionRight;
        }
        return position;
    }
    
	public void OnBallHit(int ballIndex, bool bOk)
	{
		// Game-time modifier from the remaining time to the last judged ball in units over 950,
		// capped at 1; e.g. 0.5 s at 600 units/s gives 300/950 ≈ 0.32.
		float fTimeToFinishSequence = 
			Singleton<ConfigData>.Get().m_sequencer.m_balls[Math.Max(0, Singleton<ConfigData>.Get().m_sequencer.GetLastBallIndex())].fTimeToPlay - 
			Singleton<ConfigData>.Get().m_sequencer.m_fGameTime;
		fTimeToFinishSequence*=Singleton<ConfigData>.Get().m_levelsConf[Singleton<SaveData>.Get().m_selectedLevel].unitsPerSecond;
		fTimeToFinishSequence = Mathf.Min(1,fTimeToFinishSequence/950) ;

		Singleton<ConfigData>.Get().m_sequencer.SetGameTimeModifier(fTimeToFinishSequence);


		if (bOk)
		{
			if(Singleton<ConfigData>.Get().m_sequencer.m_balls[ballIndex].m_state == Ball.e_State.HIT_OK)
			{
				Singleton<ConfigData>.Get().m_synth.PlayBall(Singleton<ConfigData>.Get().m_sequencer.m_balls[ballIndex]);
			}
		}
		else
		{
			// -1 marks the next hit as a first hit, as there is no previous hit to keep the rhythm of.
			m_fLastHitTime = -1;

			// Misses within the level's free redos only count up; past that the game pauses and
			// goes to the replay screen.
			if(Singleton<SaveData>.Get().m_freeRedos <Singleton<ConfigData>.Get().m_levelsConf[Singleton<SaveData>.Get().m_selectedLevel].freeRedos)
			{
				Singleton<SaveData>.Get().m_freeRedos ++;
			}
			else
			{
                // wait to give time with error sound.
                Singleton<ConfigData>.Get().m_sequencer.m_bPausedGame = true;
                // Rewinds game time by 2.5 s while paused, so play resumes before the missed ball.
                Singleton<ConfigData>.Get().m_sequencer.m_fGameTime -= 2.5f;
                Singleton<MenuFlowManager>.Get().GotoReplayFromIngame();
            }
        }

		// When no effect object comes back, no effect is shown, but the ball is still returned
		// below.
		Hit hit=  bOk?  m_HitOkPool.Pop() as Hit : m_HitWrongPool.Pop() as Hit;
		if (hit != null)
		{

			// Negative indexes are taps not tied to a ball; their effect appears at the input
			// position with zero points.
			if(ballIndex == -2)
			{
                hit.Init(this, bOk, HitPosition(), 0);
            }
            else if(ballIndex == -1)
			{
                hit.Init(this, bOk, HitPosition(), 0);

            }
            else
			{
				try
				{
					float fPoints = GetHitPoints(ballIndex);
					// A ball that passed unplayed keeps the rhythm but scores nothing.
					if (bOk)
						Singleton<SaveData>.Get().m_levelPoints += (int)(fPoints*10);

					Singleton<Hands>.Get().SetHit(Singleton<ConfigData>.Get().m_sequencer.m_balls[ballIndex].bRight);
					// A ball judged before it came into view has its effect where the player pressed.
					hit.Init(this, bOk, m_activeBalls[ballIndex] != null ? m_activeBalls[ballIndex].transform.position : (Vector3)HitPosition(), fPoints);
				}
				catch(Exception e)
				{
                    // Returns before QuitActiveBall, so after an exception the ball stays shown.
                    Debug.Log("exception ballIndex" + ballIndex + "m_activeBalls"+m_activeBalls.Length+ e);
					return; 
				}

			}
		}

		if (ballIndex >= 0)
		{
			QuitActiveBall(ballIndex);
		}
		
	}
    
	void QuitActiveBall(int index)
	{
        // The null check lets repeat calls pass and skips balls that were never shown.
        if (m_activeBalls[index] != null)
        {
            m_activeBalls[index].transform.position = new Vector3(-2000, -2000, -2000);
            m_activeBalls[index].SetActive(false);
            m_ballsPool.Push(m_activeBalls[index]);
            m_activeBalls[index] = null;
        }
    }

    public void QuitActiveBalls()
    {
        // Only slots after m_ballsActiveIndex are released; OnDisable resets that index to -1
        // first, so every slot is cleared.
        for (int i = m_ballsActiveIndex + 1; i < Singleton<ConfigData>.Get().m_sequencer.m_balls.Count; ++i)
        {
            QuitActiveBall(i);
        }
    }
}

/*
 * Runs the end-of-level screen as a timed state machine driven from Update. A curtain drops and
 * bounces, the earned points count up beside the star display, then a six-slot wheel spins down
 * and the slot it stops on pays its gold prize once. OnEnable resets the timers, texts and wheel
 * speed each time the screen is shown, and stores a new best result before the animation starts.
 * Level data, money and given-prize flags are read from and written to the SaveData singleton, and
 * prize values come from ConfigData.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishMgr : MonoBehaviour, IEditorInitialized
{
    /// <summary>
    /// Stages run in declaration order; POST_ROULETTE has no case in Update, so the screen stays in
    /// it until it is disabled.
    /// </summary>
    enum e_STATE
    {
        ENDING,
        POINTS_SUM,
        POINTS_RECORD,
        ROULETTE,
        GIVING,
        GIVEN,
        POST_ROULETTE
    }

    public GameObject m_roulette;
    public GameObject m_courtain;
    public Text m_goldText;
    public Text m_pointsText;
    /// <summary>
    /// Wheel speed in degrees per second; OnEnable picks a random start value and the ROULETTE
    /// stage decays it.
    /// </summary>
    float m_speed = 1000f;

    const float COURTAIN_INITIAL_Y = 1400;
    /// <summary>
    /// Vertical velocity of the curtain in local units per second, integrated each frame by
    /// UpdateCurtain.
    /// </summary>
    float m_fCourtainSpeed = 0;

    e_STATE m_state;
    /// <summary>
    /// Total wheel rotation in degrees. OnEnable does not reset it, so a new spin starts where the
    /// last one stopped, and only its value modulo 360 picks a slot.
    /// </summary>
    float m_fAngle;

    int m_prizeWon = 0;
    int m_prizeWonIndex = 0;
    /// <summary>
    /// Seconds spent in the current stage; every stage change sets it back to 0.
    /// </summary>
    float m_fStateTime = 0;
    /// <summary>
    /// Makes the GIVING stage call PrizeSet only once, because its time check stays true on later
    /// frames.
    /// </summary>
    bool m_prizeSet = false;

    public FBBar m_fBBar;
    public GameObject[] m_button;
    public GameObject m_fBFriends;

    /// <summary>
    /// One label per wheel slot; index i matches ConfigData m_prizes[i] and the slot index chosen
    /// in the ROULETTE stage.
    /// </summary>
    public Text[] m_prizesArray = new Text[6];

    public Button m_continue;
    public Text m_RecordText;
    public PointsAndStars m_pointsndStars;

    
    public void EditorInitialize()
    {
        
    }
	void Awake () 
    {
	
	}

    void OnDisable()
    {
        // Stops the animations that may still run on the gold text and the last won slot, then
        // hides every child except the curtain; the ENDING stage shows them again.
        m_goldText.GetComponent<ScaleAnimation>().StopAnimation();
        m_prizesArray[m_prizeWonIndex].GetComponent<ScaleAnimation>().StopAnimation();
        for (int i = 0; i < transform.childCount; ++i)
        {
            if (transform.GetChild(i) != m_courtain.transform)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        m_fCourtainSpeed = 0;
        m_fStateTime = 0;

        m_goldText.text = "" + Singleton<SaveData>.Get().m_money;
        m_pointsText.text = "" + Singleton<SaveData>.Get().m_levelPoints;

        // Puts the curtain back at its start height, so UpdateCurtain drops it again from rest.
        m_courtain.transform.localPosition = new Vector3(m_courtain.transform.localPosition.x, COURTAIN_INITIAL_Y, m_courtain.transform.localPosition.z);
        m_continue.interactable = false;

        for (int i = 0; i < 6; ++i)
        {
            if (Singleton<ConfigData>.Get().m_prizes != null)
            {
                int prize = Singleton<ConfigData>.Get().m_prizes[i];
                // A slot whose prize this level has already paid shows 0, the same value the
                // ROULETTE stage would award for it.
                if (Singleton<SaveData>.Get().IsPrizeGiven(Singleton<SaveData>.Get().m_selectedLevel, i)) prize = 0;
                m_prizesArray[i].text = "" + prize;
            }
        }

        // Random.Range with integers excludes its upper bound, so the start speed is 500 to 1299
        // degrees per second.
        m_speed = 1000 + Random.Range(-500, 300);
        m_state = e_STATE.ENDING;

        if(m_pointsndStars.gameObject.activeSelf)
            m_pointsndStars.gameObject.SetActive(false);

        // The record text is filled here and again inside SaveNewPoints, after any new best has
        // been stored.
        UpdatePointsndStars();
        SaveNewPoints();
        m_pointsndStars.SetInfo(0, 0);
    }


    void UpdatePointsndStars()
    {
        if (Singleton<ConfigData>.Get().m_ingame.activeSelf)
            m_RecordText.text = "" + Singleton<SaveData>.Get().DeNormalizeToPoints(Singleton<SaveData>.Get().m_selectedLevel, -1);
        else
        {
            m_RecordText.text = "" + Random.Range(100,1000);
            Singleton<SaveData>.Get().m_levelPoints = 700;
            Debug.LogWarning(" UpdatePointsndStars called without active game ");
        }

    }

    void SaveNewPoints()
    {
        if (Singleton<ConfigData>.Get().m_ingame.activeSelf)
        {
            // The points become a per-level progression value. It replaces the saved one only when
            // strictly greater, so an equal or worse run leaves the best unchanged.
            float evaluatedPercentage = Singleton<SaveData>.Get().NormalizePoints(Singleton<SaveData>.Get().m_selectedLevel, Singleton<SaveData>.Get().m_levelPoints);
            bool records = evaluatedPercentage > Singleton<SaveData>.Get().GetProgressionLevels(Singleton<SaveData>.Get().m_selectedLevel);

            if (records)
            {
                Singleton<SaveData>.Get().SetProgressionLevels(Singleton<SaveData>.Get().m_selectedLevel, evaluatedPercentage);
            }
        }
       
        UpdatePointsndStars();

        SetFacebookScoreView();
    }

	void Start () 
    {
        OnEnable();
	}

    void UpdateCurtain()
    {
        // Constant downward acceleration of 1700.1 units per second squared; the speed grows more
        // negative each frame before the position moves.
        m_fCourtainSpeed += -Time.deltaTime * 1700.1f;
        float coutainYPos = m_courtain.transform.localPosition.y + m_fCourtainSpeed * Time.deltaTime;
        m_courtain.transform.localPosition = new Vector3(m_courtain.transform.localPosition.x, coutainYPos, m_courtain.transform.localPosition.z);

        // At y = -80 the curtain is clamped and bounces back with 32% of its speed (hitting at
        // -1000 gives +320), so each bounce is lower until it settles.
        if (coutainYPos < -80)
        {
            coutainYPos = -80;
            m_fCourtainSpeed = -m_fCourtainSpeed * 0.32f;
        }
        m_courtain.transform.localPosition = new Vector3(m_courtain.transform.localPosition.x, coutainYPos, m_courtain.transform.localPosition.z);
    }

    void Update()
    {
        UpdateCurtain();

        switch (m_state)
        {
            case e_STATE.ENDING:
                m_fStateTime += Time.deltaTime;

                // After 2.2 s the panel's children are shown again, except the curtain and the
                // points display, which is switched on by itself.
                if (m_fStateTime > 2.2f)
                {
                    m_state = e_STATE.POINTS_SUM;
                    m_pointsndStars.gameObject.SetActive(true);
                    m_fStateTime = 0;

                    for (int i = 0; i < transform.childCount; ++i)
                    {
                        if (transform.GetChild(i) != m_courtain.transform && transform.GetChild(i) != m_pointsndStars.transform)
                        {
                            transform.GetChild(i).gameObject.SetActive(true);
                        }
                    }
                }
                break;
            case e_STATE.POINTS_SUM:
                m_fStateTime += Time.deltaTime;
                // The shown total climbs linearly over 2.5 s and then holds. With 700 points it
                // reads 350 at 1.25 s, and since the stage lasts 3.5 s the full value stays up for
                // one second.
                int points = (int)Mathf.Lerp(0, Singleton<SaveData>.Get().m_levelPoints, Mathf.Min(1, m_fStateTime / 2.5f));
                m_pointsndStars.SetInfo(Singleton<SaveData>.Get().GetStarLevels(Singleton<SaveData>.Get().m_selectedLevel), points);

                if (m_fStateTime > 3.5f)
                {
                    m_fStateTime = 0;
                    m_state = e_STATE.POINTS_RECORD;
                }
                break;
            case e_STATE.POINTS_RECORD:
                m_fStateTime += Time.deltaTime;

                if (m_fStateTime > 0.5f)
                {
                    m_fStateTime = 0;
                    m_state = e_STATE.ROULETTE;
                    m_pointsndStars.gameObject.SetActive(false);
                }
                break;
            case e_STATE.ROULETTE:
                m_fStateTime += Time.deltaTime;
                if (m_fStateTime > 0.5f)
                {
                    // Each frame the speed drops by 10 plus 70% of itself per second and is
                    // floored at 40, so a fast spin slows quickly at first and then crawls.
                    m_speed -= Time.deltaTime * 10 + Time.deltaTime * m_speed * 0.7f;
                    m_speed = Mathf.Max(40, m_speed);
                    m_fAngle += Time.deltaTime * m_speed;
                    m_roulette.transform.localEulerAngles = new Vector3(0, 0, -m_fAngle);

                    // The wheel stops only at floor speed and within the first 5 degrees of a
                    // 60-degree slot. The slot is the angle modulo 360, divided by 60: an angle of
                    // 1262 gives 182 and slot 3.
                    if (m_speed <= 40 && m_fAngle % 60 < 5)
                    {
                        m_prizeWonIndex = (int)(m_fAngle % 360) / 60;
                        m_prizeWon = Singleton<ConfigData>.Get().m_prizes[m_prizeWonIndex];
                        
                        // A prize already given still stops the wheel but pays 0.
                        if (Singleton<SaveData>.Get().IsPrizeGiven(Singleton<SaveData>.Get().m_selectedLevel, m_prizeWonIndex)) m_prizeWon = 0;
                        m_speed = 0;
                        m_prizeSet = false;
                        m_state = e_STATE.GIVING;
                        m_fStateTime = 0;
                        m_prizesArray[m_prizeWonIndex].GetComponent<ScaleAnimation>().Animate(0, 1);
                    }
                }
                break;
            case e_STATE.GIVING:
                m_fStateTime += Time.deltaTime;
                // One second after the stop, the gold is added and Continue becomes usable; at 2.5
                // s both scale animations are stopped.
                if (m_fStateTime > 1 && !m_prizeSet)
                {
                    PrizeSet(m_prizeWonIndex);
                    m_continue.interactable = true;
                    
                    m_goldText.GetComponent<ScaleAnimation>().Animate(0, 1);
                    
                }
                if (m_fStateTime > 2.5f)
                {
                    m_state = e_STATE.GIVEN;
                    m_fStateTime = 0;
                    m_goldText.GetComponent<ScaleAnimation>().StopAnimation();
                    m_prizesArray[m_prizeWonIndex].GetComponent<ScaleAnimation>().StopAnimation();
                }
                break;
            case e_STATE.GIVEN:
                m_fStateTime += Time.deltaTime;
                if (m_fStateTime > 0.5f)
                {
                    m_state = e_STATE.POST_ROULETTE;
                    m_fStateTime = 0;
                }
                break;

        }
    }

    /// <summary>
    /// Clears the friend markers. Once friend scores are known, it writes the player's saved
    /// progression into that table under the player's id, rebuilds the markers from it and hides
    /// the first three buttons.
    /// </summary>
    void SetFacebookScoreView()
    {
        FBBar.ResetFbFriends(m_fBFriends, m_button);
        if (m_fBBar.m_lastScores.Count > 0)
        {
            m_fBBar.m_lastScores[FB.UserId] = Singleton<SaveData>.Get().GetProgressionLevels(Singleton<SaveData>.Get().m_selectedLevel);
            FBBar.InstantiateFriendPointers(m_fBBar.m_lastScores, m_fBFriends);
            for (int i = 0; i < 3; ++i)
            {
                m_button[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds the stored prize to the money, marks this level's slot as given, shows that slot as 0
    /// and updates the gold text, then saves.
    /// </summary>
    void PrizeSet(int prizeId)
    {
        Singleton<SaveData>.Get().m_money += m_prizeWon;
        Singleton<SaveData>.Get().SetPrizeGiven(Singleton<SaveData>.Get().m_selectedLevel, m_prizeWonIndex);
        m_prizeWon = 0;
        m_prizesArray[m_prizeWonIndex].text = "0";
        m_goldText.text = "" + Singleton<SaveData>.Get().m_money;
        m_prizeSet = true;
        Singleton<SaveData>.Get().Save();
    }
}

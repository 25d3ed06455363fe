/*
 * Briefly squeezes the left or right hand image after each hit and, in the tutorial, pulses the
 * hand that must play the next ball. OnEnable decides whether the tutorial applies and resets the
 * tracked ball. SetHit restarts one hand's timer, which Update turns into a short scale dip.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hands : Singleton<Hands>, IEditorInitialized {

 const float TIME_TOPLAY = 7.0f;
 const float HIT_DURATION = 0.2f;

 public Image[] m_circles = new Image[2];
 public Image[] m_outerCircles = new Image[2];
 public Image[] m_hands = new Image[2];

 public ScaleAnimation[] m_handsScaleL;
 public ScaleAnimation[] m_handsScaleR;

 /// <summary>
 /// Index 0 is the left hand and 1 the right, matching SetHit's bRIght mapping.
 /// </summary>
 float[] m_fTimeSinceHit = new float[2];

 bool m_bTutorial;
 int m_lastBallIndex;

 public void EditorInitialize() {}

 void Reset() {}
	
 void Awake()
 {
  InitializeSingleton();
 }
	
 void OnEnable()
 {
  // The tutorial runs only when level 0 is selected and its progression is still 0.
  m_bTutorial = Singleton<SaveData>.Get().m_selectedLevel == 0 && Singleton<SaveData>.Get().GetProgressionLevels(0) == 0;
  m_lastBallIndex = -1;
 }
	
 public void SetHit(bool bRIght)
 {
  m_fTimeSinceHit[bRIght ? 1 : 0] = 0.0f;
 }

 void Update()
 {

		// tutorial animation
	if (m_bTutorial && m_lastBallIndex != (Singleton<ConfigData>.Get().m_sequencer.GetLastBallIndex() + 1) && m_lastBallIndex < 7) {
	  m_lastBallIndex = Singleton<ConfigData>.Get().m_sequencer.GetLastBallIndex() + 1;
	  // Three animations per side are driven, so m_handsScaleL and m_handsScaleR need at least 3
	  // entries each.
	  for (int i = 0; i < 3; i++) {
	   // At index 7 both sides stop. The outer check requires m_lastBallIndex < 7, so after this
	   // the block never runs again.
	   if (m_lastBallIndex == 7) {
	    m_handsScaleL [i].StopAnimation ();
	    m_handsScaleR [i].StopAnimation ();
	    }
	   else if (Singleton<ConfigData>.Get().m_sequencer.m_balls[Singleton<ConfigData>.Get().m_sequencer.GetLastBallIndex() + 1].bRight) {
	    m_handsScaleR [i].Animate (-0.1f, 0.4f, 0.5f);
	    m_handsScaleL [i].StopAnimation ();
				}
	   else {
	    m_handsScaleL [i].Animate (-0.1f, 0.4f, 0.5f);
	    m_handsScaleR [i].StopAnimation ();
				}
			}
		}

		// change hands scale depending on the hit
		m_fTimeSinceHit[0] += Time.deltaTime;
		m_fTimeSinceHit[1] += Time.deltaTime;
		
		for(int i = 0; i < 2; i++)
		{
			// The ratio is |t/0.2 - 0.5| * 2. At t = 0.1 it is 0, giving scale 0.7. At t = 0 or t
			// ≥ 0.2 the clamp makes the scale 1. So a hit dips the hand to 70% mid-way and
			// restores it after HIT_DURATION.
			float fPosRatio = Mathf.Abs(m_fTimeSinceHit[i]/HIT_DURATION-0.5f)*2.0f;
			fPosRatio = -0.3f*Mathf.Clamp(1.0f-fPosRatio,0.0f,1.0f);
			fPosRatio+=1.0f;
			// The left hand's x scale is negated to mirror it.
			m_hands[i].transform.localScale = new Vector2((i==0?-1:1)*fPosRatio,fPosRatio);
		}
	}
}

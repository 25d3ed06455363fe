/*
 * Shows a star count and a score, fanning out up to three star images, and plays a scale animation
 * on the visible stars and the score text. SetInfo chooses which stars are active and places them.
 * AnimateInfo animates only the active ones, so SetInfo must come first.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointsAndStars : MonoBehaviour, IEditorInitialized {
 [HideInInspector] public RectTransform[] m_stars;
 [HideInInspector] public Text m_pointsText;

 public void EditorInitialize() {}

 public void AnimateInfo()
 {
  // m_stars must hold at least three entries.
  for(int i = 0; i < 3; i++)
  {
   if (m_stars [i].gameObject.activeSelf) {
    // The duration is set before Animate, so each run lasts 1.5.
    m_stars [i].GetComponent<ScaleAnimation> ().m_maxAnimationTime = 1.5f;    
    m_stars [i].GetComponent<ScaleAnimation> ().Animate ();    
   }
  }
  m_pointsText.GetComponent<ScaleAnimation>().m_maxAnimationTime = 1.5f;
  m_pointsText.GetComponent<ScaleAnimation>().Animate();    
 }

 public void SetInfo(int nStars, int nPoints)
 {
  // Counts other than 1 to 3 leave the stars unchanged, and only the score text is updated.
  switch(nStars)
  {
  case 1:
    m_stars[0].gameObject.SetActive(true);
    m_stars[1].gameObject.SetActive(false);
    m_stars[2].gameObject.SetActive(false);
    // A single star sits centered at height 79 and upright.
    m_stars[0].anchoredPosition = new Vector2(0,79);
    m_stars[0].sizeDelta = new Vector2(56,55);
    m_stars[0].transform.localEulerAngles = new Vector3(0,0,0);
    break;
  case 2:
    m_stars[0].gameObject.SetActive(true);
    m_stars[1].gameObject.SetActive(true);
    m_stars[2].gameObject.SetActive(false);
    // With two stars, they sit at x = ±30 and height 71, tilted 15 degrees in opposite directions.
    m_stars[0].anchoredPosition = new Vector2(30,71);
    m_stars[0].sizeDelta = new Vector2(45,45);
    m_stars[0].transform.localEulerAngles = new Vector3(0,0,-15);
    m_stars[1].anchoredPosition = new Vector2(-30,71);
    m_stars[1].sizeDelta = new Vector2(45,45);
    m_stars[1].transform.localEulerAngles = new Vector3(0,0,15);
    break;
  case 3:
    m_stars[0].gameObject.SetActive(true);
    m_stars[1].gameObject.SetActive(true);
    m_stars[2].gameObject.SetActive(true);
    // With three stars, the outer two sit at x = ±53 and height 64, tilted ±35. The middle star
    // takes the single-star spot at the top.
    m_stars[0].anchoredPosition = new Vector2(53,64);
    m_stars[0].sizeDelta = new Vector2(45,45);
    m_stars[0].transform.localEulerAngles = new Vector3(0,0,-35);
    m_stars[1].anchoredPosition = new Vector2(-53,64);
    m_stars[1].sizeDelta = new Vector2(45,45);
    // Star 1 mirrors star 0, as in the two-star layout.
    m_stars[1].transform.localEulerAngles = new Vector3(0,0,35);
    m_stars[2].anchoredPosition = new Vector2(0,79);
    m_stars[2].sizeDelta = new Vector2(55,56);
    m_stars[2].transform.localEulerAngles = new Vector3(0,0,0);
    break;
  }
  m_pointsText.text = "" + nPoints;
 }
}

/*
 * Shows the prize amount for one roulette slot, or 0 if that prize was already given for the
 * selected level. The slot index is the number after "prize" in the object name minus one, used to
 * index ConfigData.m_prizes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoulettePrize : MonoBehaviour, IEditorInitialized
{
 int m_index;
 [SerializeField]
 public Text m_text;

	
 public void EditorInitialize() {}

 public void OnEnable()
 {
  m_index = int.Parse(gameObject.name.Substring("prize".Length)) - 1;
  // The Text component is fetched again on every enable, replacing any serialized reference.
  m_text = GetComponent<Text>();

  int points = Singleton<ConfigData>.Get().m_prizes[m_index];
  if (Singleton<SaveData>.Get ().IsPrizeGiven (Singleton<SaveData>.Get ().m_selectedLevel, m_index))
   points = 0;

  if(m_text == null)
  {
   Debug.LogError(" m_text es null 2 ");
  }
  m_text.text = "" + points;
 }
}

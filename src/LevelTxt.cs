/*
 * Shows the selected level as a 1-based number each time the text is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTxt : MonoBehaviour {
    public void OnEnable()
    {
		GetComponent<Text>().text = "" + (Singleton<SaveData>.Get().m_selectedLevel+1);
    }
}

/*
 * Shows one level button's sprite and star count from save data and forwards clicks to the menu
 * flow. EditorInit derives the button number from the text after "button" in the object name.
 * Button n stands for level n-1.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
    public int m_buttonIndex;
    public Sprite m_sprite1;
    public Sprite m_sprite2;
    public Sprite m_sprite3;
    public Image m_image;
    public GameObject[] m_stars = new GameObject[3];

	// Use this for initialization
	public void Start () {
        OnEnable();
    }
    public void OnEnable()
    {
        int nStars = 0;
        // Button n is unlocked when level n-1 is at or below the last unlocked level.
        bool bUnlocked = (m_buttonIndex-1) <= Singleton<SaveData>.Get().GetLastUnlockedLevel();
        if (bUnlocked)
        {
            nStars = Singleton<SaveData>.Get().GetStarLevels(m_buttonIndex-1);
        }

        // The last unlocked level gets m_sprite3, earlier levels m_sprite2, and locked ones
        // m_sprite1.
        if (m_buttonIndex - 1 == Singleton<SaveData>.Get().GetLastUnlockedLevel())
            m_image.sprite = m_sprite3;
        else
            m_image.sprite = bUnlocked ? m_sprite2 : m_sprite1;

        for (int i = 0; i < 3; i++)
        {
            // Only one star object is active, the one at index nStars-1. For example, 2 stars
            // activates m_stars[1] alone, and 0 stars shows none.
            m_stars[i].SetActive(i == nStars-1);
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
    public void EditorInit()
    {
        GetComponentInChildren<Text>().text = "" + gameObject.name.Substring("button".Length);
        m_buttonIndex = int.Parse(gameObject.name.Substring("button".Length));
    }
    public void Onclick()
    {
        // The name is parsed again here, so the 1-based number passed on depends on the object
        // name, not on m_buttonIndex.
        Singleton<MenuFlowManager>.Get().ClickedLevelButton(int.Parse(gameObject.name.Substring("button".Length)));
    }
}

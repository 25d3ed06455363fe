/*
 * Marks the last unlocked level on the menu map with a pulsing pointer. It shows the user's
 * Facebook picture once one is cached, and opens the next level on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserPointer : MonoBehaviour {
    public Image m_image;

	// Use this for initialization
	void Start () {
	
	}
    void OnEnable()
    {
        Debug.Log(" onenable pointer");
        // The grandparent's child at the last unlocked level's index is used, so those children
        // must follow level order.
        transform.position = transform.parent.parent.GetChild(Singleton<SaveData>.Get().GetLastUnlockedLevel()).position;
        // The picture is swapped only when a texture is cached for the current FB.UserId.
        if (Singleton<OnlineMgr>.Get().m_facebook!=null && Singleton<OnlineMgr>.Get().m_facebook.m_idsTexture!= null && Singleton<OnlineMgr>.Get().m_facebook.m_idsTexture.ContainsKey(FB.UserId) )
        {
            Texture2D texture = Singleton<OnlineMgr>.Get().m_facebook.m_idsTexture[FB.UserId];
            m_image.sprite = Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), new Vector2(0.5f,0.5f));
        }
    }

	// Update is called once per frame
	void Update () {

        float period = 1.1f;
        // Phase runs 0 to 1 over a 1.1 s period. The sine is mapped to 0..1 and then to a scale of
        // 0.7 to 1.0. For example, phase 0.25 gives 1.0 and phase 0.75 gives 0.7.
        float t = ( Time.time % period ) / period;
        t = ( Mathf.Sin(t*2.0f*3.1416f) + 1.0f ) * 0.5f;
        t = 0.7f + 0.3f*t;
        transform.localScale = new Vector2(t, t);
	}

    public void Clicked()
    {
        // The +1 turns the 0-based level into the same 1-based number that LevelButton passes.
        Singleton<MenuFlowManager>.Get().ClickedLevelButton(Singleton<SaveData>.Get().GetLastUnlockedLevel() + 1);
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finish screen's friends bar: keeps the friends' scores of the selected level and places their
/// pointers along the bar by score.
/// </summary>
public class FBBar : MonoBehaviour
{
	public Dictionary<string, float> m_lastScores = new Dictionary<string, float>();

	void Start()
	{
		Singleton<OnlineMgr>.Get().m_parse.m_onGetScore += OnGetScoreEvent;
	}

	void OnGetScoreEvent(Dictionary<string, float> scores, int level)
	{
		// Online score classes are one-based: level index N is stored as "l" + (N+1).
		if (level == Singleton<SaveData>.Get().m_selectedLevel + 1)
			m_lastScores = scores;
	}

	public static void ResetFbFriends(GameObject friends, GameObject[] buttons)
	{
		for (int i = 0; i < friends.transform.childCount; ++i)
			Destroy(friends.transform.GetChild(i).gameObject);
		foreach (GameObject button in buttons)
			button.SetActive(true);
	}

	public static void InstantiateFriendPointers(Dictionary<string, float> scores, GameObject parent)
	{
		float width = parent.GetComponent<RectTransform>().sizeDelta.x;
		Dictionary<string, Texture2D> idsTexture = Singleton<OnlineMgr>.Get().m_facebook.m_idsTexture;
		foreach (KeyValuePair<string, float> pair in scores)
		{
			GameObject goPointer = (GameObject) Instantiate(Resources.Load("prefabs/FriendPointer"));
			goPointer.transform.SetParent(parent.transform);
			goPointer.transform.localPosition = new Vector2(width * (Mathf.Clamp(pair.Value, 0, 1) - 0.5f), 0);
			if (idsTexture.ContainsKey(pair.Key))
			{
				Texture2D texture = idsTexture[pair.Key];
				goPointer.GetComponent<FriendPointer>().m_image.sprite = Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), new Vector2(0.5f,0.5f));
			}
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

public class FriendPointer : MonoBehaviour {
    public Image m_image;

    public void SetFriendInfo(int level, Texture2D picture)
    {
        // Stands on the button of the friend's level, as UserPointer does for the player.
        transform.position = transform.parent.parent.GetChild(level).position;
        if (picture != null)
        {
            m_image.sprite = Sprite.Create(picture, new Rect(0,0,picture.width,picture.height), new Vector2(0.5f,0.5f));
        }
    }
}

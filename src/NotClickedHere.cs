/*
 * Invokes m_OnNotClick when the left mouse button or first touch is released in a frame where no
 * click on this object was flagged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class NotClickedHere : MonoBehaviour, IPointerClickHandler
{
    private bool m_bWasClicked;

    [System.Serializable]
    public class ButtonClickedEvent : UnityEvent { }

    [SerializeField]
    private ButtonClickedEvent m_OnNotClick = new ButtonClickedEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
		Debug.Log("clicked1 " + Time.time);
		if (eventData.selectedObject != (Object)this)
		{
			Debug.Log("clicked2 " + Time.time);
			m_bWasClicked = true;
		}
    }
	
	void Update()
	{
		// && binds tighter than ||, so either a first-touch Ended phase or a left mouse-up
		// qualifies.
		if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetMouseButtonUp(0))
		{
			if(!m_bWasClicked)
			{
				Debug.Log("!clicked " + Time.time);
				m_OnNotClick.Invoke();
			}
		}
		
		// Cleared every frame, so a flagged click never suppresses later releases.
		m_bWasClicked = false;
	}
}

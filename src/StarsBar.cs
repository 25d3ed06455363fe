using UnityEngine;
using UnityEngine.UI;

public class StarsBar : MonoBehaviour {
	public Image m_bar1;
	public Image m_bar2;
	public Image m_bar3;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetValues(float fPoints, float fProgress)
	{
		// m_bar1 is not set here; both values are fill amounts in 0-1.
		m_bar2.fillAmount = fProgress;
		m_bar3.fillAmount = fPoints;
	}
}

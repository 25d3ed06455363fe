/*
 * Animates a roulette every frame. Two response curves, sampled at the time since the component
 * was enabled, give a scale and a spin speed in degrees per second. The roulette turns by the
 * accumulated angle, and its pointer is scaled and placed 114 units above the centre, multiplied
 * by that scale.
 */
using UnityEngine;

public class PlayMgr : MonoBehaviour , IEditorInitialized 
{
	[SerializeField]
	public ResponseCurve m_responseCurveScale = new ResponseCurve();
	[SerializeField]
	public ResponseCurve m_responseCurveSpeed = new ResponseCurve();

	public GameObject m_roulette;
	public GameObject m_roulettePointer;
	float m_fTime = 0;
	float m_fAngle = 0.0f;
	bool m_bTutorial = false;
	int m_nTutorialHits;

	public void EditorInitialize()
	{
	}

	void OnEnable()
	{
		m_fTime = 0;
		m_fAngle = 0.0f;
	}

	void Update()
	{
		// Both curves are sampled before the time advances, so the first frame reads time 0.
		float fScale = m_responseCurveScale.GetValue( m_fTime );
		float fSpeed = m_responseCurveSpeed.GetValue( m_fTime );

		m_fTime += Time.deltaTime;

		m_fAngle += fSpeed * Time.deltaTime;
		// The modulo keeps the angle below 360 in magnitude, so the float does not grow without
		// bound.
		m_fAngle = m_fAngle % 360;

		m_roulette.transform.localEulerAngles = new Vector3( 0, 0, -m_fAngle );
		m_roulette.transform.localScale = new Vector2(fScale, fScale);

		m_roulettePointer.transform.localScale = new Vector2(fScale, fScale);
		m_roulettePointer.transform.localPosition = new Vector2(0,114*fScale);
	}
}

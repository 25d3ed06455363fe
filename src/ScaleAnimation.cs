/*
 * Pulses the object's local scale around its Awake-time scale with a sine wave of period
 * m_frecuency seconds; Animate starts it, StopAnimation restores the original scale, and a nonzero
 * m_maxAnimationTime stops it automatically.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour {
    private Vector3 m_originalScale;
	public bool m_bAnimated;
	public float m_maxAnimationTime;
	public float m_fScaleChangeMax;
    public float m_frecuency = 1.1f;
    public float m_fScaleChangeMin = -0.3f;
    private float m_fAnimationTime = 0;

    void Awake()
    {
        m_originalScale = transform.localScale;
        m_fAnimationTime = 0;
    }

    /// <summary>
    /// Turns on the animation, optionally overriding the scale range and frequency
    /// </summary>
	public void Animate(float _fScaleChangeMin = float.NaN, float _fScaleChangeMax = float.NaN, float _frecuency = float.NaN)
	{
		m_bAnimated = true;

        // NaN means not given, so only supplied arguments replace the fields.
        if (!float.IsNaN(_fScaleChangeMin)) m_fScaleChangeMin = _fScaleChangeMin;
        if (!float.IsNaN(_fScaleChangeMax)) m_fScaleChangeMax = _fScaleChangeMax;
        if (!float.IsNaN(_frecuency)) m_frecuency = _frecuency;
	}

	public void StopAnimation()
	{
		m_bAnimated = false;
		transform.localScale = m_originalScale;
	}

	void Update()
	{
		if(!m_bAnimated)
			return;

		// Phase in [0,1); a period of 1.1 at Time.time 1.65 gives 0.5.
		float fLerp=(Time.time % m_frecuency) /m_frecuency;
		// Sine maps the phase onto 0..1 for the Lerp.
		fLerp = (Mathf.Sin(fLerp * 2 * 3.1416f) + 1f) * .5f;
        fLerp = Mathf.Lerp(m_fScaleChangeMin, m_fScaleChangeMax, fLerp);

		// The offset is relative to the original scale, so -0.3 gives 70% of it.
		transform.localScale = m_originalScale + m_originalScale * fLerp;

        // Zero disables the time limit.
        if (m_maxAnimationTime != 0)
        {
            m_fAnimationTime += Time.deltaTime;
            if (m_fAnimationTime > m_maxAnimationTime)
            {
                m_fAnimationTime = 0;
                StopAnimation();
            }
        }
	}
}

/*
 * A pooled effect shown where a tap was judged. Init places it, shows the points and, for a miss,
 * plays the error sound and runs two HUD scale animations lasting 1.3 s. Update then fades the
 * sprite and text and grows the sprite over 1.6 s for a good hit or 1.5 s for a miss. After that
 * Deactivate moves it off screen without disabling it. Popped stops an effect still running when
 * the pool hands it out again.
 */
using UnityEngine;

public class Hit : MonoBehaviour , ILimitedPoolObj {

	bool bHitOk;
	Vector3 m_position = new Vector3(0, 0, 0);
	public TextMesh m_textMesh;
	SpriteRenderer m_sprite;
	bool bInit;
	bool m_bActive;
	float m_fActiveTime;

	public void Pushed(){}
	public void Popped() {
		if(m_bActive)
			Deactivate();
	}


	void Deactivate()
	{
		transform.position = new Vector3(0, -3000, 0);
		m_bActive = false;
		bInit = false;
	}

	// Use this for initialization
	void Awake () {
		m_sprite = GetComponent<SpriteRenderer>();
	}
	
	void OnDisable()
    {
    }
	
	// Update is called once per frame
	void Update () {

		float ftimeDivisor = (bHitOk)? 1.6f: 1.5f;

		// Uses the time before this frame's increment, so the first frame draws at progress 0.
		float ftimeZeroToOne = m_fActiveTime / ftimeDivisor;
		if(!bInit || !m_bActive)
			return;

		m_fActiveTime+=Time.deltaTime;

		// Alpha is (0.77 − t)⁴: about 0.35 at the start, reaching 0 at t = 0.77.
		m_sprite.color = new Color(1,1,1,Mathf.Pow(1-ftimeZeroToOne - 0.23f, 4) );
		
		// At t = 0 the scale is 2.9·(1 − 0.96⁶) ≈ 0.63, growing to 2.9 at t = 0.96.
		float scale = (1 - Mathf.Pow(1-ftimeZeroToOne-0.04f, 6));
		scale*=2.9f;
		m_sprite.transform.localScale=new Vector2(scale,scale);

		if(m_textMesh != null)
			m_textMesh.color = new Color(m_textMesh.color.r,m_textMesh.color.g,m_textMesh.color.b,1 - ftimeZeroToOne);

		if(m_fActiveTime > ftimeDivisor)
			Deactivate();
	
	}

	public void Init(BallViewer _ballViewer, bool _bHitOk, Vector3 _position, float _fPoints )
	{
		bHitOk = _bHitOk;
		m_position =_position;
		// Deactivate only moves the object away, so Init activates it again each time.
		gameObject.SetActive(true);
		bInit = true;
		m_bActive = true;
		if(m_textMesh!=null)
            m_textMesh.text = string.Empty + ((int)(_fPoints * 10));
		m_fActiveTime = 0;
		transform.position = m_position;

        if (!_bHitOk)
        {
            Singleton<ConfigData>.Get().m_synth.PlayError();
            Singleton<Hud>.Get().GetScaleAnimation(true, false).m_maxAnimationTime = 1.3f;
            Singleton<Hud>.Get().GetScaleAnimation(true, false).Animate();
            Singleton<Hud>.Get().GetScaleAnimation(false, true).m_maxAnimationTime = 1.3f;
            Singleton<Hud>.Get().GetScaleAnimation(false, true).Animate();
        }
    }
}

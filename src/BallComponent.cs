/*
 * Positions one pooled ball sprite each frame from how far its ball is from game time. The
 * distance in units is (fTimeToPlay − game time) × the selected level's unitsPerSecond, drawn
 * above the target for the ball's side and clamped so it never drops below that target.
 * ScaleAndColor then pulls x toward the centre the higher the ball is, and swaps to the second
 * sprite for the last ball once it is within hit distance. BallViewer sets m_ball and enables the
 * object, and OnEnable resets position and sprite for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallComponent : MonoBehaviour
{
    public Ball m_ball;
    public Sprite m_sprite1;
    public Sprite m_sprite2;
    SpriteRenderer m_spriteRenderer;
    Vector3 TargetPosition;

    /// <summary>
    /// Distance from screen centre that a ball's x converges to as it nears y = 512.
    /// </summary>
    float INITIAL_X_SEPARATION = 60;

    // Use this for initialization
    void Awake()
    {
        m_spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    void OnDisable()
    {
    }

    void Start()
    {
        TargetPosition = BallViewer.TargetPositionRight;
        if (m_ball != null)
        {
            TargetPosition = m_ball.bRight ? BallViewer.TargetPositionRight : BallViewer.TargetPositionLeft;
        }
    }
    public void OnEnable()
    {

        // Parked off screen until the next Update places it, so a reused ball is not drawn at its
        // old spot.
        transform.position = new Vector3(-2000, -2000, -2000);
        m_spriteRenderer.sprite = m_sprite1;
    }

    // Update is called once per frame
    void Update()
    {
        Update2D();
    }

    void Update2D()
    {
        if(m_ball==null)
            return;

        TargetPosition = m_ball.bRight? BallViewer.TargetPositionRight : BallViewer.TargetPositionLeft;
        // Half a second of travel in units; e.g. unitsPerSecond 600 lowers every ball by 300, so a
        // ball reaches the target about half a second before its time.
        int fOffset = (int)(Singleton<ConfigData>.Get().m_levelsConf[Singleton<SaveData>.Get().m_selectedLevel].unitsPerSecond*0.5f);

        float fDistanceUnits = (
                m_ball.fTimeToPlay-
                Singleton<ConfigData>.Get().m_sequencer.m_fGameTime)*
                Singleton<ConfigData>.Get().m_levelsConf[Singleton<SaveData>.Get().m_selectedLevel].unitsPerSecond;
        
        transform.position = new Vector3(TargetPosition.x,TargetPosition.y +fDistanceUnits -fOffset,TargetPosition.z);

        // A ball past its time stays on the target instead of sinking below it.
        if(transform.position.y < TargetPosition.y)
        {
            transform.position = new Vector3(TargetPosition.x,TargetPosition.y,TargetPosition.z);
        }

        ScaleAndColor(fDistanceUnits,transform);    

    }

    void ScaleAndColor(float fDistanceUnits, Transform _transform)
    {
        float fScale = 1;

        if (fDistanceUnits < 900)
        {
            float fOut = (900f - fDistanceUnits)/900f;
            fOut = 0.4f*fOut*fOut + 0.3f*fOut;
            fScale = 0.7f + fOut;
        }
        else
        {
            fScale = 0.7f;
        }

        fScale = 1;

        if(m_ball.m_bLastBall)
        {
            m_spriteRenderer.sortingOrder = 2;
            // Only the last ball changes sprite, and only once, when it is closer than the hit
            // distance BallViewer computes.
            if(m_spriteRenderer.sprite!=m_sprite2 && fDistanceUnits < BallViewer.m_instance.m_fDistanceHit)
            {
                m_spriteRenderer.sprite = m_sprite2;
            }
        }
        else
        {
            m_spriteRenderer.sortingOrder = 0;
        }



        // fA and fB are the distances below y = 512 of the ball and of the target; their squared
        // ratio blends x. At the target fAdjust is 1, so x = TargetPosition.x; at y = 512 it is 0,
        // so x = ±60. E.g. a right ball halfway up: 0.25, x = 0.75·60 + 0.25·250 = 107.5.
        float fA = -(transform.position.y - 512);
        float fB = -(BallViewer.TargetPositionLeft.y - 512);
        float fAdjust = fA/fB;
        fAdjust*=fAdjust;

        float x = (1-fAdjust) * INITIAL_X_SEPARATION * Mathf.Sign(TargetPosition.x) + fAdjust*TargetPosition.x;
        transform.position = new Vector3(x,transform.position.y,-20);
        _transform.localScale = new Vector3(fScale,fScale,fScale);
    }

}

/*
 * Animates one floating note sprite over a 4.3-second life. It rises from below with random
 * sideways drift, spins, grows, fades in and then out, and finally disables itself. NotesLauncher
 * calls Initialize to reset all state each time it reuses the note. Update does nothing while the
 * launcher's static pause flag is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class Note : MonoBehaviour
{
    const float MAX_SPEEDY = 150.8f;
    const float MIN_SPEEDY = 50.8f;
    const float MAX_SPEEDX = 85.0f;
    const float MIN_SPEEDX = 0.0f;
    const float MAX_ANGLE_SPEED = 0.8f;


    const float LIFE_TIME = 4.3f;

    float m_fScale;
    Vector2 m_speed;
    Vector2 m_acc;
    Vector2 m_scale;
    float m_fAngle;
    float m_fAngleSpeed;
    float m_fInitialScale;

    Vector2 m_position;
    Vector3 m_rotation;

    float m_fTime;
    float m_fNormalizedTime;

    SpriteRenderer m_spriteRenderer;
    Color m_Color = Color.white;

    void Awake()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public int RandomSign()
    {
        return (Random.Range(0, 2) == 0) ? -1 : 1;
    }

    public void Initialize(Queue<Note> notes)
    {
        // The starting scale is random between 0.2 and 0.65, and Update adds up to 0.9 over the
        // life.
        m_fInitialScale = m_fScale = Random.Range(0.2f, 0.65f);

        // Horizontal acceleration has a random sign and a magnitude of 0 to 85. Vertical
        // acceleration is always upward, between 50.8 and 150.8.
        m_acc = new Vector2(RandomSign() * Random.Range(MIN_SPEEDX, MAX_SPEEDX), Random.Range(MIN_SPEEDY, MAX_SPEEDY));
        // Update turns m_fAngle into degrees times 720, so 1 unit is two turns. The squared random
        // part adds at most 0.39², about 0.152.
        m_fAngleSpeed = m_acc.magnitude * 0.0001f + Mathf.Pow(Random.Range(0.0f, MAX_ANGLE_SPEED - 0.41f), 2.0f);
        m_speed = m_acc * 0.4f;
        // This cancels the grandparent's local offset and then moves down by the orthographic
        // size, which is half the view height.
        m_position = -transform.parent.parent.localPosition - new Vector3(0, Camera.main.orthographicSize);
        enabled = true;

        transform.localPosition = m_position;
        transform.localScale = new Vector2(m_fScale, m_fScale);

        m_fTime = 0.0f;
        // The note starts fully transparent.
        m_Color.a = 0.0f;
        m_spriteRenderer.color = m_Color;
    }

    void OnEnable()
    {

    }


    void Update()
    {

        if (NotesLauncher.m_bPausedNotes)
            return;

        m_fTime += Time.deltaTime;


        m_fNormalizedTime = m_fTime / LIFE_TIME;

        // Speed grows by 0.3 × acceleration per second. The two lines below damp it by 10% per
        // second in x and 5% per second in y.
        m_speed += m_acc * Time.deltaTime * 0.3f;
        m_position += m_speed * Time.deltaTime;
        m_fAngle += m_fAngleSpeed * Time.deltaTime;
        m_fScale = m_fInitialScale + m_fNormalizedTime * 0.9f;
        m_scale.x = m_scale.y = m_fScale;

        m_speed.x -= m_speed.x * Time.deltaTime * 0.1f;
        m_speed.y -= m_speed.y * Time.deltaTime * 0.05f;

        // Wrapping keeps the angle at or below 1 as long as m_fAngleSpeed is positive.
        while (m_fAngle > 1.0f)
        {
            m_fAngle -= 1;
        }

        transform.localPosition = m_position;
        transform.localScale = m_scale;
        m_rotation.Set(0.0f, 0.0f, m_fAngle * 2.0f * 360.0f);
        transform.eulerAngles = m_rotation;


        // 1.1764705 is about 1/0.85, so the note is fully opaque at 85% of its life (3.655 s).
        // After that the Lerp fades it to 0 at the end. For example, at normalized time 0.925 the
        // base alpha is about 1.088 and the lerp factor 0.5, giving about 0.544.
        m_Color.a = m_fNormalizedTime * 1.1764705f;

        if (m_fNormalizedTime > 0.85f)
        {
            Color color = new Color();
            color.r = m_Color.r;
            color.g = m_Color.g;
            color.b = m_Color.b;
            color.a = Mathf.Lerp(m_Color.a, 0.0f, (m_fNormalizedTime - 0.85f) / (1.0f - 0.85f));
            m_spriteRenderer.color = color;
        }
        else
        {
            m_spriteRenderer.color = m_Color;
        }

        // Once disabled, Update no longer runs until Initialize sets enabled again.
        if (m_fNormalizedTime > 1.0f)
        {
            ReachedEnd();
        }
    }


    void ReachedEnd()
    {
        enabled = false;
    }
}

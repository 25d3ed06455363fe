/*
 * Keeps a pool of 40 note objects and relaunches them in round-robin order. Each launch dequeues
 * the oldest note, reinitializes and activates it, and enqueues it at the back. The static
 * m_bPausedNotes flag stops both new launches and the movement of every note.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotesLauncher : MonoBehaviour
{
    const int MAX_NOTES = 40;

    float m_fTimeSinceLastLaunch;
    float m_fTimeToNextLaunch;

    Queue<Note> m_notes = new Queue<Note>();
    /// <summary>
    /// Awake sets every entry to 0.1, so these initial values never take effect.
    /// </summary>
    float[] m_fLaunchTimes = {0.0f, 0.0f, 0.0f, 0.06f,0.03f, 0.01f, 0.01f, 0.01f, 0.01f, 0.01f };

    string[] m_spritesToLoad =  {   "img_percussion/nota_01",
                                "img_percussion/nota_01a",
                                "img_percussion/nota_01b",
                                "img_percussion/nota_01c",
                                "img_percussion/nota_01d",
                                "img_percussion/nota_02",
                                "img_percussion/nota_03",
                                "img_percussion/nota_clavedesol" };

    public static bool m_bPausedNotes;
    int m_nLaunches;

    void Awake()
    {

        for (int i = 0; i < m_fLaunchTimes.Length; i++)
            m_fLaunchTimes[i] = 0.1f;

        for (int i = 0; i < MAX_NOTES; i++)
        {
            GameObject note = new GameObject();
            SpriteRenderer renderer = note.AddComponent<SpriteRenderer>();
            // Sprites are assigned cyclically, so 40 notes over 8 sprites use each sprite 5 times.
            renderer.sprite = Resources.Load<Sprite>(m_spritesToLoad[i % m_spritesToLoad.Length]);
            Note noteComponent = note.AddComponent<Note>();
            noteComponent.enabled = false;

            // Pool objects stay inactive, with their Note disabled, until first launched.
            note.SetActive(false);
            note.transform.SetParent(transform);
            m_notes.Enqueue(noteComponent);
        }

        m_nLaunches = 0;
        m_fTimeToNextLaunch = m_fLaunchTimes[0];

        m_bPausedNotes = false;
    }

    // Use this for initialization
    void Start () {
        m_fTimeSinceLastLaunch = 0.0f;
        // With the wait reset to 0, the first launch happens on the first Update with any elapsed
        // time.
        m_fTimeToNextLaunch = 0.0f;
    }
	
	// Update is called once per frame
	void Update () {	

        m_fTimeSinceLastLaunch += Time.deltaTime;

        if (m_fTimeSinceLastLaunch > m_fTimeToNextLaunch  && !m_bPausedNotes && m_notes.Count > 0)
        {
            Note note = m_notes.Dequeue();
            note.Initialize(m_notes);
            if (!note.gameObject.activeSelf)
                note.gameObject.SetActive(true);

            // The same note comes round again every 40 launches. At 0.1 s spacing that is about 4
            // s.
            m_notes.Enqueue(note);

            // Taking the modulo by Length - 1 = 9 cycles indices 0 to 8, so the last entry is
            // never chosen.
            m_nLaunches = (m_nLaunches + 1)% (m_fLaunchTimes.Length-1);
            m_fTimeToNextLaunch = m_fLaunchTimes[m_nLaunches];
            m_fTimeSinceLastLaunch = 0;
        }
    }
}

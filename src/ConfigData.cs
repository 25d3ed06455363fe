/*
 * Holds game-wide tuning data and scene references as a singleton: per-level settings, redo
 * prices, prize amounts, shop packs, and references to screens, canvas and audio objects. Awake
 * replaces the redo prices and prizes, sets every level's redos to 20, registers the singleton,
 * sizes the camera and canvas, and then initializes the synth. Values read before this Awake runs
 * are the field initializers or serialized data, not these.
 */
using System;
using UnityEngine;

public class ConfigData : Singleton<ConfigData>, IEditorInitialized
{

    public GameObject m_scrLevelMenu;
    [HideInInspector]
    public GameObject m_scrFinish;
    [HideInInspector]
    public GameObject m_scrPlay;
    [HideInInspector]
    public GameObject m_scrReplay;
    [HideInInspector]
    public GameObject m_ingame;
    [HideInInspector]
    public GameObject m_scrShop;
    [HideInInspector]
    public Canvas m_canvas;
    [HideInInspector]
    public RectTransform m_canvasRect;
    [HideInInspector]
    public SoundsMgr m_soundsMgr;
    [HideInInspector]
    public Sequencer m_sequencer;
    [HideInInspector]
    public Synth m_synth;

    public const float TIME_DISTANCE_HIT = 7.0f;
    public const float MIN_TIME_DISTANCE_ALLOWED_TO_HIT = 0.05f;
    public const int NLEVELS = 32;

    /// <summary>
    /// NonSerialized keeps the scene from storing or overriding this array, so it always starts
    /// with these four values.
    /// </summary>
    [System.NonSerialized]
    public int[] m_shopPacks = { 100, 320, 680, 1200 };

    /// <summary>
    /// Both arrays are rebuilt in Awake, so any values serialized in the scene are discarded at
    /// startup.
    /// </summary>
    public int[] m_pricePerRedo;
    public int[] m_prizes;

    /// <summary>
    /// Holds one entry per level, 32 in all, matching NLEVELS. Awake indexes 0 to NLEVELS-1, so
    /// this array must keep at least NLEVELS entries. The field is serialized, so scene data can
    /// replace these initializer values.
    /// </summary>
    public LevelConf[] m_levelsConf =  {
        new LevelConf(1, 20, 1.9f, 0.8f, 320),
        new LevelConf(1, 20, 1.9f, 0.9f, 360),
        new LevelConf(1, 10, 1.4f, 0.5f, 380),
        new LevelConf(1, 10, 1.3f, 0.4f, 390),
        new LevelConf(1, 10, 1.3f, 0.3f, 400),
        new LevelConf(1, 10, 1.3f, 0.3f, 400),
        new LevelConf(1, 10, 1.2f, 0.3f, 400),
        new LevelConf(1, 10, 1.3f, 0.4f, 390),
        new LevelConf(1, 7, 1.2f, 0.3f, 400),
        new LevelConf(1, 5, 1.2f, 0.3f, 400),
        new LevelConf(1, 5, 0.95f, 0.3f, 400),
        new LevelConf(1, 5, 0.95f, 0.3f, 400),
        new LevelConf(1, 5, 0.95f, 0.3f, 400),
        new LevelConf(1, 5, 0.9f, 0.2f, 400),
        new LevelConf(1, 5, 0.9f, 0.2f, 400),
        new LevelConf(1, 5, 0.96f, 0.2f, 400),
        new LevelConf(1, 5, 0.96f, 0.2f, 400),
        new LevelConf(1, 5, 0.96f, 0.3f, 400),
        new LevelConf(1, 5, 0.9f, 0.2f, 415),
        new LevelConf(1, 5, 0.9f, 0.3f, 410),
        new LevelConf(1, 5, 0.7f, 0.3f, 425),
        new LevelConf(1, 5, 0.9f, 0.3f, 420),
        new LevelConf(1, 5, 0.7f, 0.3f, 470),
        new LevelConf(1, 5, 0.9f, 0.3f, 420),
        new LevelConf(1, 5, 0.7f, 0.3f, 480),
        new LevelConf(1, 5, 0.7f, 0.3f, 500),
        new LevelConf(1, 5, 0.7f, 0.3f, 520),
        new LevelConf(1, 5, 0.7f, 0.3f, 540),
        new LevelConf(1, 5, 0.7f, 0.3f, 550),
        new LevelConf(1, 5, 0.7f, 0.3f, 550),
        new LevelConf(1, 5, 0.7f, 0.3f, 550),
        new LevelConf(1, 5, 0.7f, 0.3f, 600)
    };

    /// <summary>
    /// Because LevelConf is a struct, Awake's m_levelsConf[levelIndex].redos writes into the array
    /// element itself, not into a copy.
    /// </summary>
    public struct LevelConf
    {
        public int redos;
        public int freeRedos;
        public float midiSpeed;
        public float speedVariable;
        public float unitsPerSecond;

        public LevelConf(int _redos, int _freeRedos, float _midiSpeed, float _speedVariable, float _unitsPerSecond)
        {
            redos = _redos;
            freeRedos = _freeRedos;
            midiSpeed = _midiSpeed;
            speedVariable = _speedVariable;
            unitsPerSecond = _unitsPerSecond;
        }
    }

    public void EditorInitialize()
    {
    }

    void Awake()
    {
        // The first four prices carry labels Redo1 to Redo4. From the fifth entry the price is 80,
        // then stays at 128 for the remaining thirteen entries, 18 in total.
        m_pricePerRedo = new int[]  {    7  /*Redo1*/,
                                        15  /*Redo2*/,
                                        25  /*Redo3*/,
                                        40  /*Redo4*/,
                                        80, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128
        };
        // Six prize amounts. RoulettePrize objects named "prizeN" read entry N-1, so N runs from 1
        // to 6.
        m_prizes =      new int[]       {  1  /*level1*/,
                                          10  /*level*/,
                                           3  /*level*/,
                                           5  /*level*/,
                                           2  /*level*/,
                                           1 };
        // This overrides the 1 passed as redos to every constructor above. All NLEVELS entries end
        // with 20.
        for (int levelIndex = 0; levelIndex < NLEVELS; levelIndex++)
        {
            m_levelsConf[levelIndex].redos = 20;
        }

        Application.targetFrameRate = 60;
        InitializeSingleton();
        // CameraConfig and m_synth.Init use m_canvasRect and m_synth, which Awake does not assign.
        // They must be set on the object beforehand.
        CameraConfig();

        m_synth.Init();
    }
    // Use this for initialization
    void Start()
    {
    }

    void CameraConfig()
    {
        float aspect = Camera.main.aspect;
        // An orthographic size is half the visible height, so the visible width is 2 * size *
        // aspect = 768 units. For example, at aspect 0.5625 the size is about 682.7.
        Camera.main.orthographicSize = 384 / aspect;
        // The canvas is matched to the view: 768 wide and twice the orthographic size tall. That
        // is about 1365.3 for aspect 0.5625.
        m_canvasRect.sizeDelta = new Vector2(768, Camera.main.orthographicSize * 2.0f);
    }
}

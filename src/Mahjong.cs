/*
 * Root component that gathers the game's shared services in Awake. Config comes from its static
 * instance, which also supplies the Play Games, stats and analytics objects; the other managers
 * are the first matching components found under this GameObject. MahjongObject subclasses read
 * these getters in their Start, which Unity runs after the Awake calls of objects present when the
 * scene loads, so the references are ready by then.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mahjong : MonoBehaviour
{
    public static int InitCount = 1;
    private GameManager _gameManager;
    private CameraController _cameraController;
    private UIManager _uiManager;
    private Bank _bank;
    private BoardManager _boardManager;
    private Simulator _simulator;
    private UnityAnalytics _analytics;
    private PlayGames _play;
    private ScoreManager _scoreManager;
    private Sounds _sounds;
    private LevelsStats _stats;
    private LevelsManager _levelsManager;
    private Config _config;

    public GameManager gameManager { get { return _gameManager; } }
    public CameraController cameraController { get { return _cameraController; } }
    public UIManager uiManager { get { return _uiManager; } }
    public Bank bank { get { return _bank; } }
    public BoardManager boardManager { get { return _boardManager; } }
    public Simulator simulator { get { return _simulator; } }
    public UnityAnalytics analytics { get { return _analytics; } }
    public PlayGames play { get { return _play; } }
    public ScoreManager scoreManager { get { return _scoreManager; } }
    public Sounds sounds { get { return _sounds; } }
    public LevelsStats stats { get { return _stats; } }
    public LevelsManager levelsManager { get { return _levelsManager; } }
    public Config config { get { return _config; } }

    // Use this for initialization
    void Awake()
    {
        Debug.Log("MahjongAWAKE (" + this + ")");
        _config = Config.instance;
        _play = _config.play;
        _stats = _config.stats;
        _analytics = _config.analytics;

        // GetComponentInChildren also checks this GameObject itself and returns null when no
        // active match exists, so each manager must sit on this object or an active child.
        _gameManager = GetComponentInChildren<GameManager>();
        _cameraController = GetComponentInChildren<CameraController>();
        _uiManager = GetComponentInChildren<UIManager>();
        _sounds = GetComponentInChildren<Sounds>();
        _boardManager = GetComponentInChildren<BoardManager>();
        _simulator = GetComponentInChildren<Simulator>();
        _bank = GetComponentInChildren<Bank>();
        _scoreManager = GetComponentInChildren<ScoreManager>();
        _levelsManager = GetComponentInChildren<LevelsManager>();
    }
}

/*
 * Base class that gives game components shortcut properties to the shared services held by the
 * Mahjong object. Start locates that object with FindObjectOfType and copies each reference, so
 * every property is null until Start has run; subclasses that override Start must call base.Start
 * before using them, as LevelsSelect, ScoreManager and UIManager do.
 */
using UnityEngine;

public class MahjongObject : MonoBehaviour
{
	private Mahjong _mahjong;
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

    public GameManager GameManager { get { return _gameManager; } }
    public CameraController CameraController { get { return _cameraController; } }
    public UIManager UiManager { get { return _uiManager; } }
    public Bank Bank { get { return _bank; } }
    public BoardManager BoardManager { get { return _boardManager; } }
    public Simulator Simulator { get { return _simulator; } }
    public UnityAnalytics Analytics { get { return _analytics; } }
    public PlayGames PlayGames { get { return _play; } }
    public ScoreManager ScoreManager { get { return _scoreManager; } }
    public Sounds SoundManager { get { return _sounds; } }
    public LevelsStats StatsManager { get { return _stats; } }
    public LevelsManager LevelsManager { get { return _levelsManager; } }
    public Config Config { get { return _config; } }
    public virtual void Start()
    {
        // FindObjectOfType returns the first active Mahjong it finds, so an active Mahjong must
        // exist before any subclass starts.
        _mahjong = FindObjectOfType<Mahjong>();
        _gameManager = _mahjong.gameManager;
        _stats = _mahjong.stats;
        _cameraController = _mahjong.cameraController;
        _uiManager = _mahjong.uiManager;
        _sounds = _mahjong.sounds;
        _boardManager = _mahjong.boardManager;
        _simulator = _mahjong.simulator;
        _play = _mahjong.play;
        _bank = _mahjong.bank;
        _analytics = _mahjong.analytics;
        _scoreManager = _mahjong.scoreManager;
        _levelsManager = _mahjong.levelsManager;
        _config = _mahjong.config;
    }
}

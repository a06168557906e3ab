/*
 * Selects which level of the inner worlds is current, loads it as a scene, and keeps per-level
 * progress in PlayerPrefs. Initialise gets the world data, then SetUpWorlds chains level locks,
 * picks the starting level and raises the initialized event. A LoadSelectedLevel call made before
 * a level is chosen is held in a flag and replayed at the end of that setup.
 * UpdateCurrentLevelStatus writes results and the getters read them back through the same key
 * patterns, so changing a pattern leaves earlier stored progress unread.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class LevelManager : SingletonBaseBehavior<LevelManager> {
    #region Consts

    /// <summary>
    /// String.Format fills {0} with the inner world ID and {1} with the level ID; world "a" and
    /// level "b" give "world-a-level-b-passed".
    /// </summary>
    private const string WorldCompletedIdentifierPattern = "world-{0}-completed";
    private const string CollectedItemsScoreIdentifierPattern = "world-{0}-collected-items";
    private const string LevelPassedIdentifierPattern = "world-{0}-level-{1}-passed";
    private const string LevelBestTimeIdentifierPattern = "world-{0}-level-{1}-best-time";
    private const string LevelBestPositionIdentifierPattern = "world-{0}-level-{1}-best-position";
    private const string LevelLastPositionIdentifierPattern = "world-{0}-level-{1}-last-position";

    #endregion

    #region Delegates & Events

    event Action _onLevelManagerInitialized;
    public event Action OnLevelupInitialized {
        add { _onLevelManagerInitialized += value; }
        remove { _onLevelManagerInitialized -= value; }
    }

    #endregion

    #region Properties

    [SerializeField] WorldData _worldData;
    /// <summary>
    /// Set when a load is requested before any current level exists, so that SetUpWorlds can
    /// perform the load once it has chosen one.
    /// </summary>
    bool _loadLevelASAP;
    bool _initialized;
    LevelData _currentLevel;

    public bool Initialized {
        get { return _initialized; }
    }

    public int TotalInnerWorlds {
        get {
            return _worldData.InnerWorlds.Count;
        }
    }

    public LevelData CurrentLevel {
        get {
            return _currentLevel;
        }
    }

    #endregion

    #region Public Methods

    public void LoadSelectedLevel() {
        if (_currentLevel == null) {
            _loadLevelASAP = true;
            return;
        }

        StartCoroutine(LoadLevel(_currentLevel.ID));
    }

    public void LoadLevel(LevelData level) {
        _currentLevel = level;
        StartCoroutine(LoadLevel(_currentLevel.ID));
    }

    /// <summary>
    /// Each getter returns 0 or false when its key was never written, so a best time of 0 means no
    /// recorded run.
    /// </summary>
    public int GetCollectedItemsScoreForWorld(InnerWorldData world) {
        string key = String.Format(CollectedItemsScoreIdentifierPattern, world.ID);
        if (PlayerPrefs.HasKey(key) == false) {
            return 0;
        }

        return PlayerPrefs.GetInt(key);
    }

    public float GetBestTimeForLevel(LevelData level) {
        string key = String.Format(LevelBestTimeIdentifierPattern, level.Parent.ID, level.ID);
        if (PlayerPrefs.HasKey(key) == false) {
            return 0f;
        }

        return PlayerPrefs.GetFloat(key);
    }

    public int GetBestPositionForLevel(LevelData level) {
        string key = String.Format(LevelBestPositionIdentifierPattern, level.Parent.ID, level.ID);
        if (PlayerPrefs.HasKey(key) == false) {
            return 0;
        }

        return PlayerPrefs.GetInt(key);
    }

    public int GetLastPositionForLevel(LevelData level) {
        string key = String.Format(LevelLastPositionIdentifierPattern, level.Parent.ID, level.ID);
        if (PlayerPrefs.HasKey(key) == false) {
            return 0;
        }

        return PlayerPrefs.GetInt(key);
    }

    public bool IsLevelPassed(LevelData level) {
        string key = String.Format(LevelPassedIdentifierPattern, level.Parent.ID, level.ID);
        if (PlayerPrefs.HasKey(key) == false) {
            return false;
        }

        return PlayerPrefs.GetInt(key) == 1;
    }

    public bool IsWorldCompleted(InnerWorldData world) {
        string key = String.Format(WorldCompletedIdentifierPattern, world.ID);
        if (PlayerPrefs.HasKey(key) == false) {
            return false;
        }

        return PlayerPrefs.GetInt(key) == 1;
    }

    /// <summary>
    /// Out-of-range indices return null instead of throwing; with three inner worlds, -1 and 3 both
    /// give null.
    /// </summary>
    public InnerWorldData GetInnerWorldData(int index) {
        if (index < 0 || index > _worldData.InnerWorlds.Count - 1) {
            return null;
        }

        return _worldData.InnerWorlds[index];
    }

    /// <summary>
    /// Needs a current level. The passed flag is only ever set, so a later failure keeps a passed
    /// level passed, while the last position is always overwritten.
    /// </summary>
    public void UpdateCurrentLevelStatus(bool passed, int position, double time) {
        if (passed) {
            string levelPassedKey = String.Format(LevelPassedIdentifierPattern, _currentLevel.Parent.ID, _currentLevel.ID);
            PlayerPrefs.SetInt(levelPassedKey, 1);
        }

        string lastPositionKey = String.Format(LevelLastPositionIdentifierPattern, _currentLevel.Parent.ID, _currentLevel.ID);
        PlayerPrefs.SetInt(lastPositionKey, position);

        string bestPositionKey = String.Format(LevelBestPositionIdentifierPattern, _currentLevel.Parent.ID, _currentLevel.ID);
        // Lower is better: a stored best of 3 becomes 2 after a second place but stays 3 after a
        // fifth; the first result is stored as is.
        if (PlayerPrefs.HasKey(bestPositionKey)) {
            int currentPosition = PlayerPrefs.GetInt(bestPositionKey, 10);
            if (position < currentPosition) {
                PlayerPrefs.SetInt(bestPositionKey, position);
            }
        }
        else {
            PlayerPrefs.SetInt(bestPositionKey, position);
        }

        string bestTimeKey = String.Format(LevelBestTimeIdentifierPattern, _currentLevel.Parent.ID, _currentLevel.ID);
        // The double time is compared with the stored float and saved as a float, so 40.1 replaces
        // 42.5 while 45 does not.
        if (PlayerPrefs.HasKey(bestTimeKey)) {
            float currentTime = PlayerPrefs.GetFloat(bestTimeKey, float.MaxValue);
            if (time < currentTime) {
                PlayerPrefs.SetFloat(bestTimeKey, (float)time);
            }
        }
        else {
            PlayerPrefs.SetFloat(bestTimeKey, (float)time);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Tries the next level of the same world, then the first level of the next world. From the
    /// last world, or when the next world has no levels, it picks at random.
    /// </summary>
    public void SelectNextLevel() {
        var levels = _currentLevel.Parent.Levels;
        for (int i = 0; i < levels.Count; i++) {
            if (levels[i] == _currentLevel) {
                if (i < levels.Count - 1) {
                    _currentLevel = levels[i + 1];
                    return;
                }
            }
        }

        var innerWorlds = _worldData.InnerWorlds;
        for (int i = 0; i < innerWorlds.Count; i++) {
            if (innerWorlds[i] == _currentLevel.Parent) {
                if (i < innerWorlds.Count - 1) {
                    var currentInnerWorld = innerWorlds[i + 1];
                    if (currentInnerWorld.Levels.Count > 0) {
                        _currentLevel = currentInnerWorld.Levels[0];
                        return;
                    }
                }
            }
        }

        SelectRandomLevel();
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// The "World" resource is used only when nothing was assigned in the inspector.
    /// </summary>
    protected override void Initialise() {
        if (_worldData == null) {
            _worldData = Resources.Load("World") as WorldData;
        }

        SetUpWorlds();
    }

    #endregion

    #region Private Methods

    void SetUpWorlds() {
        // At scene index 0 the start is chosen from progress; in any other scene, the level whose
        // ID matches the scene name is chosen.
        var currentLevelString = Application.loadedLevel == 0 ? string.Empty : Application.loadedLevelName;
        var lastLevelPassedKey = string.Empty;
        foreach (var innerWorld in _worldData.InnerWorlds) {
            innerWorld.Load();
            foreach (var level in innerWorld.Levels) {
                // Every level but the first, across world boundaries too, is locked on the
                // previous level's passed key equalling 1.
                if (!string.IsNullOrEmpty(lastLevelPassedKey)) {
                    level.SetLock(new LevelData.LockData(lastLevelPassedKey, 1));
                }

                lastLevelPassedKey = String.Format(LevelPassedIdentifierPattern, innerWorld.ID, level.ID);

                if (currentLevelString.Length > 0) {
                    if (currentLevelString.Equals(level.ID)) {
                        _currentLevel = level;
                    }
                }
                else if (IsLevelPassed(level) == false && level.Locked == false) {
                    _currentLevel = level;
                }
            }
        }

        // With no match, as when every level is passed, a random level is set before the event
        // fires.
        if (_currentLevel == null) {
            SelectRandomLevel();
        }

        _initialized = true;
        if (_onLevelManagerInitialized != null) {
            _onLevelManagerInitialized();
        }

        if (_loadLevelASAP) {
            LoadSelectedLevel();
        }
    }

    void SelectRandomLevel() {
        var innerWorlds = _worldData.InnerWorlds;
        // The integer Random.Range excludes its maximum; the chosen world must hold at least one
        // level.
        int randomWorldIndex = UnityEngine.Random.Range(0, innerWorlds.Count);
        var world = innerWorlds[randomWorldIndex];
        int randomLevelIndex = UnityEngine.Random.Range(0, world.Levels.Count());
        _currentLevel = world.Levels[randomLevelIndex];
    }

    /// <summary>
    /// Waits for the scene at build index 1 to finish loading and for the frame to end, then loads
    /// the target scene by name.
    /// </summary>
    IEnumerator LoadLevel(string levelName) {
        AsyncOperation asyncLoad = Application.LoadLevelAsync(1);
        yield return asyncLoad;
        yield return new WaitForEndOfFrame();

        Application.LoadLevel(levelName);
    }

    #endregion
}

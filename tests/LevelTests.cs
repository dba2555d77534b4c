/*
 * Tests LevelManager in steps: it loads the levels configuration from StreamingAssets, falls back
 * to a remote URL or a built-in configuration, and builds level URLs. It also launches a level,
 * writing its PlayerPrefs, and returns to the map or menu. Most tests load the menu scene for
 * about a second so the configuration is loaded before they query LevelManager.Instance. Other
 * tests edit copied assets first to force the error paths.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// LevelManager : configuration des niveaux, URLs, lancement et retour
/// </summary>
public class LevelTests : GameTest
{
    [Fact]
    public void Levels_LoadFromStreamingAssets_AndReload()
    {
        Load("menu", 1f);
        LevelManager levels = LevelManager.Instance;

        Assert.True(levels.IsConfigurationLoaded());
        Assert.Equal("UJSA / Jeux de français", levels.GetGameTitle());
        Assert.Equal("1.0.0", levels.GetGameVersion());
        Assert.Equal(3, levels.GetAllLevels().Count);
        Assert.Equal("calculator", levels.GetLevel(CalculatorLevel).type);

        // Reloading with true clears the loaded flag at once, and the reload finishes within 0.7 s
        // of simulated time.
        levels.ReloadConfiguration(true);
        Assert.False(levels.IsConfigurationLoaded());
        Host.Wait(0.7f);
        Assert.True(levels.IsConfigurationLoaded());
    }

    [Fact]
    public void Levels_WithoutLocalFileOrRemote_UseTheFallbackConfiguration()
    {
        // With the local file gone and no remote URL set, the only source left is the built-in
        // fallback: its own title and a single demo level.
        File.Delete(Path.Combine(CopyAssets(), "json", "levels-config.json"));

        Load("menu", 1f);
        LevelManager levels = LevelManager.Instance;

        Assert.Contains(Errors, e => e.Contains("Erreur chargement config niveaux"));
        Assert.Equal("UJSA / Jeux", levels.GetGameTitle());
        LevelData level = Assert.Single(levels.GetAllLevels());
        Assert.Equal("Demo Shooting (Fallback)", level.title);
        // The fallback level has no explicit config URL, so it is built from the remote asset root
        // plus json/, the level id and .json.
        Assert.Equal("https://assets.example/demo_assets/json/quete01_shooting_smouth.json", levels.GetLevelConfigUrl(level));

        bool raised = false;
        levels.OnConfigurationLoaded += () => raised = true;
        // OnConfigurationLoaded is raised even when the reload ends on the fallback configuration.
        levels.ReloadConfiguration(true);
        Host.Wait(1f);
        Assert.True(raised);
    }

    [Fact]
    public void Levels_BrokenLocalFile_FallsBackToTheConfiguredUrl()
    {
        string assets = CopyAssets();
        string localFile = Path.Combine(assets, "json", "levels-config.json");
        string remoteFile = Path.Combine(assets, "distant.json");
        // The valid configuration is moved out of the way and replaced by broken JSON, so only the
        // URL set below can supply the three levels.
        File.Move(localFile, remoteFile);
        File.WriteAllText(localFile, "{ pas du json");

        LevelManager levels = new GameObject("LevelManager").AddComponent<LevelManager>();
        // The URL is set before Host.Wait runs any frame, so the load that happens during the wait
        // sees it.
        levels.levelsConfigUrl = FileUrl(remoteFile);
        Host.Wait(1f);

        Assert.Contains(Errors, e => e.Contains("Erreur parsing JSON local"));
        Assert.Equal("UJSA / Jeux de français", levels.GetGameTitle());
        Assert.Equal(3, levels.GetAllLevels().Count);
    }

    [Fact]
    public void LevelUrls_ExplicitFirst_ElseRootIdAndExtension()
    {
        Load("menu", 1f);
        LevelManager levels = LevelManager.Instance;
        LevelData shooting = levels.GetLevel(ShootingLevel);
        // Explicit configUrl and thumbnailUrl must be returned unchanged.
        LevelData explicitUrls = new LevelData { id = "x", configUrl = "https://cfg.example/x.json", thumbnailUrl = "https://img.example/x.png" };

        Assert.Equal(FileUrl(Path.Combine(Application.streamingAssetsPath, "json/quete01_shooting_smouth.json")), levels.GetLevelConfigUrl(shooting));
        Assert.Equal("https://assets.example/demo_assets/thumbnails/quete01_shooting_smouth.jpg", levels.GetLevelThumbnailUrl(shooting));
        Assert.Equal("https://cfg.example/x.json", levels.GetLevelConfigUrl(explicitUrls));
        Assert.Equal("https://img.example/x.png", levels.GetLevelThumbnailUrl(explicitUrls));

        Application.streamingAssetsPath = "jar:file:///data/app/jeu.apk!/assets";
        Assert.Equal("jar:file:///data/app/jeu.apk!/assets/json/quete01_shooting_smouth.json", levels.GetLevelConfigUrl(shooting));
    }

    [Fact]
    public void UrlJoin_PutsExactlyOneSlashBetweenParts()
    {
        Assert.Equal("a/b", LevelManager.UrlJoin("a", "b"));
        // Slashes at the join are trimmed so that only one remains, and a null or empty part is
        // dropped with no leading or trailing slash.
        Assert.Equal("a/b", LevelManager.UrlJoin("a/", "/b"));
        Assert.Equal("b", LevelManager.UrlJoin(null, "b"));
        Assert.Equal("a", LevelManager.UrlJoin("a", ""));
        Assert.Equal("", LevelManager.UrlJoin(null, null));
    }

    [Fact]
    public void LoadLevel_SavesTheLevelPrefs_AndLoadsPlayer()
    {
        Load("menu", 1f);

        LevelManager.Instance.LoadLevel(ShootingLevel);
        // A short wait of 0.05 s is enough for the queued switch to the Player scene.
        Host.Wait(0.05f);

        Assert.Equal("Player", ActiveScene);
        Assert.Equal("menu", PlayerPrefs.GetString("ReturnToScene", ""));
        Assert.Equal(ShootingLevel, PlayerPrefs.GetString("CurrentLevelId", ""));
        Assert.Equal("shooting", PlayerPrefs.GetString("CurrentLevelType", ""));
        Assert.Equal(LevelManager.Instance.GetLevelConfigUrl(LevelManager.Instance.GetLevel(ShootingLevel)), PlayerPrefs.GetString("GameConfigUrl", ""));
        // Launched from the menu, the level records menu as the scene to return to, sets the game
        // phase to "Before" and leaves CurrentMapId empty.
        Assert.Equal("Before", PlayerPrefs.GetString("GamePhase", ""));
        Assert.Equal("", PlayerPrefs.GetString("CurrentMapId", ""));
    }

    [Fact]
    public void LoadLevel_RefusesUnloadedConfigurationUnknownAndDisabledLevels()
    {
        // After only 0.1 s the configuration is not loaded yet, so this first launch must be
        // refused with an error.
        Load("menu", 0.1f);
        LevelManager.Instance.LoadLevel(ShootingLevel);
        Assert.Contains(Errors, e => e.Contains("Configuration non chargée"));

        Host.Wait(1f);
        LevelManager.Instance.LoadLevel("inconnu");
        Assert.Contains(Errors, e => e.Contains("'inconnu' introuvable"));
        LevelManager.Instance.LoadLevel(LockedLevel);
        // A disabled level is reported through a log message and not as an error, hence Logged
        // rather than Errors.
        Assert.True(Logged("est désactivé"));

        Host.Wait(0.1f);
        Assert.Equal("menu", ActiveScene);
        // None of the three refused launches may switch scene or write GameConfigUrl.
        Assert.Equal("", PlayerPrefs.GetString("GameConfigUrl", ""));
    }

    [Fact]
    public void LoadLevel_FromTheMap_SavesTheMapToReturnTo()
    {
        Load("menu", 1f);
        Load("Map", 0.05f);
        // GetLevel returns the manager's own LevelData object, so this change affects the launch
        // below.
        LevelManager.Instance.GetLevel(ShootingLevel).returnToMapId = "map_Q2J1";

        LevelManager.Instance.LoadLevel(ShootingLevel);

        // These prefs are checked with no wait because LoadLevel writes them before the scene
        // switch happens.
        Assert.Equal("Map", PlayerPrefs.GetString("ReturnToScene", ""));
        Assert.Equal("map_Q2J1", PlayerPrefs.GetString("CurrentMapId", ""));
    }

    [Fact]
    public void ReturnToMap_FromTheMap_MovesToTheNextStep_AndClearsTheLevelPrefs()
    {
        Load("menu", 1f);
        // These prefs mimic a level that was launched from map map_Q1J1 and left a next step
        // pending.
        PlayerPrefs.SetString("ReturnToScene", "Map");
        PlayerPrefs.SetString("CurrentMapId", "map_Q1J1");
        PlayerPrefs.SetString("NextStepId_map_Q1J1", "etape_2");
        PlayerPrefs.SetString("GameConfigUrl", "file:///niveau.json");
        PlayerPrefs.SetString("GamePhase", "Before");

        LevelManager.Instance.ReturnToMap();
        Host.Wait(0.05f);

        Assert.Equal("Map", ActiveScene);
        // ReturnToMap promotes the pending NextStepId to CurrentStepId for that map and clears the
        // level's prefs, including ReturnToScene.
        Assert.Equal("etape_2", PlayerPrefs.GetString("CurrentStepId_map_Q1J1", ""));
        Assert.Equal("", PlayerPrefs.GetString("NextStepId_map_Q1J1", ""));
        Assert.Equal("", PlayerPrefs.GetString("GameConfigUrl", ""));
        Assert.Equal("", PlayerPrefs.GetString("GamePhase", ""));
        Assert.Equal("", PlayerPrefs.GetString("ReturnToScene", ""));
    }

    [Fact]
    public void ReturnToMap_FindsTheMapFromTheLevel_AndReturnsToMenuOrMainMenu()
    {
        Load("menu", 1f);
        // The lowercase scene name is kept as given, and with no CurrentMapId the map is taken
        // from the level's default returnToMapId, map_Q0J1.
        PlayerPrefs.SetString("ReturnToScene", "map");
        PlayerPrefs.SetString("CurrentLevelId", ShootingLevel);
        LevelManager.Instance.ReturnToMap();
        Host.Wait(0.05f);
        Assert.Equal("map", ActiveScene);
        Assert.Equal("map_Q0J1", PlayerPrefs.GetString("CurrentMapId", ""));

        // The first return cleared ReturnToScene, so a second call falls back to the menu.
        LevelManager.Instance.ReturnToMap();
        Host.Wait(0.05f);
        Assert.Equal("menu", ActiveScene);

        Load("Map", 0.05f);
        LevelManager.Instance.ReturnToMainMenu();
        Host.Wait(0.05f);
        Assert.Equal("menu", ActiveScene);
    }
}

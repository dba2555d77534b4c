/*
 * Drives the Main scene through simulated clicks, pointer moves, key presses and waits. It checks
 * the scene's map entries, tooltip and debug transparency, the unified loading screen, the general
 * configuration the scene creates, and the transparent camera. Screen rectangles and pointer
 * positions are in screen pixels, and each click or hover point is chosen inside one entry's
 * rectangle. Some tests delete or rewrite copied StreamingAssets files to force the error paths.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Scène principale : carte, écran de chargement, configuration générale, caméra transparente
/// </summary>
public class MainSceneTests : GameTest
{
    [Fact]
    public void MainScene_ShowsBackgroundAndEntries_AndAClickLoadsTheMap()
    {
        // Two seconds of simulated time let the configuration, background image and entries load.
        Load("Main", 2f);

        Assert.Equal(192, Get<RawImage>("Background").texture.width);
        Assert.Equal(2, All<MainSceneMapEntryData>().Length);
        // Entry q0 covers x 380–620 and y 480–720, so the click at (500, 600) below falls inside
        // it and opens map_Q0J1.
        Assert.Equal(new Rect(380, 480, 240, 240), ScreenRect("MapEntry_entry_q0"));
        Assert.Equal(new Rect(1280, 280, 240, 240), ScreenRect("MapEntry_entry_q1"));

        Host.Click(500, 600);
        Host.Wait(0.1f);

        Assert.Equal("Map", ActiveScene);
        Assert.Equal("map_Q0J1", PlayerPrefs.GetString("CurrentMapId", ""));
        Assert.Null(GameObject.Find("LoadingText"));
        // One click must save CurrentMapId only once, even if both the event system and another
        // click path see it.
        Assert.Single(Logs, message => message.Contains("CurrentMapId sauvegardé"));
    }

    [Fact]
    public void MainScene_ReadsStreamingAssetsGivenAsAUrl_AndHidesTheLoadingScreenWhenItsConfigIsMissing()
    {
        Application.streamingAssetsPath = FileUrl(Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets"));
        Load("Main", 2f);
        Assert.Equal(2, All<MainSceneMapEntryData>().Length);

        File.Delete(Path.Combine(CopyAssets(), "json", "main-config.json"));
        Load("Main", 2f);
        Assert.Contains(Errors, e => e.Contains("[MainSceneManager] Erreur chargement config"));
        // A missing main-config.json must still hide the loading screen, so it does not stay up
        // over the error.
        Assert.Null(GameObject.Find("LoadingText"));
    }

    [Fact]
    public void MainScene_EventSystemAddedAfterIt_KeepsItsObjectWithTheInputSystemModule()
    {
        // The manager is created before the EventSystem exists, and then has to deal with the
        // EventSystem added later.
        new GameObject("MainSceneManager").AddComponent<MainSceneManager>();
        GameObject eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<StandaloneInputModule>();

        Host.Wait(0.1f);

        Assert.NotNull(GameObject.Find("EventSystem"));
        // The object must survive while its StandaloneInputModule is removed.
        Assert.Null(eventSystem.GetComponent<StandaloneInputModule>());
    }

    [Fact]
    public void MainScene_HoverShowsTooltip_AndKeyDTogglesDebugTransparency()
    {
        Load("Main", 2f);

        // (1400, 400) lies inside entry q1 (x 1280–1520, y 280–520), so the tooltip shows that
        // entry's label. (100, 100) is outside both entries, and the panel is destroyed.
        Host.Move(1400, 400);
        Host.Wait(0.1f);
        Assert.Equal("Quête 1 : la forêt des verbes", Text("TooltipText"));
        Host.Move(100, 100);
        Host.Wait(0.1f);
        Assert.Null(GameObject.Find("TooltipPanel"));

        // Each D press toggles the entries' alpha: the first press gives 0.5, the second gives
        // back 1.
        Host.Key("d");
        Assert.Equal(0.5f, Get<Image>("MapEntry_entry_q0").color.a);
        Host.Key("d");
        Assert.Equal(1f, Get<Image>("MapEntry_entry_q1").color.a);
    }

    [Fact]
    public void MainScene_RefusesAnEmptyMapId_AndTheManualCheckCatchesClicksWithoutRaycaster()
    {
        Load("Main", 2f);

        Object.FindFirstObjectByType<MainSceneManager>().OnMapEntryClicked("");
        Host.Wait(0.1f);
        Assert.Contains(Errors, e => e.Contains("mapId est vide"));
        Assert.Equal("Main", ActiveScene);

        // With q1's GraphicRaycaster gone, the click at (1400, 400) can only be caught by the
        // manager's own rectangle check, which still opens map_Q1J1.
        Object.DestroyImmediate(Get<GraphicRaycaster>("MapEntry_entry_q1"));
        Host.Click(1400, 400);
        Host.Wait(0.1f);
        Assert.Equal("Map", ActiveScene);
        Assert.Equal("map_Q1J1", PlayerPrefs.GetString("CurrentMapId", ""));
    }

    [Fact]
    public void LoadingScreen_ShowsHidesAfterDelay_AndLoadsAScene()
    {
        Load("Main", 2f);

        UnifiedLoadingManager.ShowLoading("Patience", LoadingContext.Game);
        Assert.Equal("Patience", Text("LoadingText"));
        // Hiding waits 1 s: the text is still there at 0.5 s and gone at 1.1 s.
        UnifiedLoadingManager.HideLoadingAfterDelay(1f);
        Host.Wait(0.5f);
        Assert.NotNull(GameObject.Find("LoadingText"));
        Host.Wait(0.6f);
        Assert.Null(GameObject.Find("LoadingText"));

        UnifiedLoadingManager.LoadMapScene("Map");
        // LoadMapScene shows its message right away, before the queued scene load runs.
        Assert.Equal("Chargement de la carte...", Text("LoadingText"));
        Host.Wait(0.1f);
        Assert.Equal("Map", ActiveScene);
        Assert.Null(GameObject.Find("LoadingText"));

        // Loading Map while already in Map still shows the screen and then hides it after the
        // reload.
        UnifiedLoadingManager.LoadMapScene("Map");
        Assert.NotNull(GameObject.Find("LoadingText"));
        Host.Wait(0.1f);
        Assert.Null(GameObject.Find("LoadingText"));
    }

    [Fact]
    public void GeneralConfig_CreatedByTheMainScene_GivesMapIdAndUrls()
    {
        string assets = CopyAssets();
        // urlRootMaps has no trailing slash and urlRootBackgrounds uses the STREAMING_ASSETS
        // prefix, so these two cover both slash joining and the prefix being replaced by the
        // copied folder as a file URL.
        File.WriteAllText(Path.Combine(assets, "json", "general-config.json"),
            "{\"defaultMapId\": \"map_Q9\", \"urlRootMaps\": \"https://cartes.example/json\", " +
            "\"urlRootBackgrounds\": \"STREAMING_ASSETS/fonds/\", \"urlRootDecorators\": \"https://decors.example/\"}");

        Load("Main", 0.2f);
        GeneralConfigManager config = GeneralConfigManager.Instance;

        Assert.True(config.IsConfigLoaded());
        Assert.Equal("map_Q9", config.GetDefaultMapId());
        Assert.Equal("https://cartes.example/json/main-config.json", config.GetMapConfigUrl("main-config.json"));
        Assert.Equal(FileUrl(Path.Combine(assets, "fonds/fond.png")), config.GetBackgroundImageUrl("fond.png"));
        Assert.Equal("https://decors.example/icone.png", config.GetDecoratorImageUrl("icone.png"));
        // A name that is already an http URL is returned unchanged instead of being joined onto
        // the decorator root.
        Assert.Equal("http://ailleurs.example/a.png", config.GetDecoratorImageUrl("http://ailleurs.example/a.png"));
    }

    [Fact]
    public void GeneralConfig_MissingFile_LogsAndKeepsDefaults()
    {
        File.Delete(Path.Combine(CopyAssets(), "json", "general-config.json"));

        Load("Main", 2f);

        Assert.Contains(Errors, e => e.Contains("Erreur chargement config générale"));
        // A missing general-config.json logs an error but still counts as loaded, with default map
        // id map_Q0J1. The Main scene goes on to build both entries.
        Assert.True(GeneralConfigManager.Instance.IsConfigLoaded());
        Assert.Equal("map_Q0J1", GeneralConfigManager.Instance.GetDefaultMapId());
        Assert.Equal(2, All<MainSceneMapEntryData>().Length);
    }

    [Fact]
    public void TransparentCamera_ClearsToASolidColourWithZeroAlpha()
    {
        Load("Main", 0.1f);

        // A solid-colour clear with zero alpha lets whatever lies behind the rendered view show
        // through.
        Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
        Assert.Equal(0f, Camera.main.backgroundColor.a);
    }
}

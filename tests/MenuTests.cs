/*
 * Play-mode tests of the main menu and its level cards: each test loads the "menu" scene, then
 * drives it through Host pointer, key and control commands, or calls MainMenuManager and LevelCard
 * directly, and checks layout rectangles, filter results, logs and the active scene. Levels()
 * reads the ids of the cards currently built, so every filter step is checked against the card
 * list that the menu regenerated. The last test runs the same scene through Program.Main with
 * scripted console input instead of Host calls.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Menu principal et cartes de niveau
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Looked up on each access, so it always returns the manager of the scene currently loaded.
    /// </summary>
    private static MainMenuManager Menu => Object.FindFirstObjectByType<MainMenuManager>();

    /// <summary>
    /// Height of the scroll content's RectTransform, which the layout tests compare with padding,
    /// rows, cell sizes and spacing.
    /// </summary>
    private static float ContentHeight => Get<RectTransform>("Content").rect.height;

    [Fact]
    public void Menu_ShowsTitleFiltersAndOneCardPerLevel()
    {
        Load("menu", 2f);

        Assert.Equal("UJSA / Jeux de français", Text("TitleText"));
        Assert.Null(GameObject.Find("LoadingPanel"));
        Assert.Equal(new[] { "Toutes les quêtes", "QUETE01", "QUETE02" }, Get<TMP_Dropdown>("QuestFilter").options.Select(o => o.text));
        Assert.Equal(3, All<LevelCard>().Length);
        // Card rectangles are in screen pixels with the origin at the bottom left: 670 = 880 - 40
        // - 170, a content top at 880 minus 40 padding minus one 170-high cell. Card 2 starts at
        // 700 = 40 + 2 × (300 + 30), so the three cards sit side by side with 30 of horizontal
        // spacing.
        Assert.Equal(new Rect(40, 670, 300, 170), ScreenRect(All<LevelCard>()[0]));
        Assert.Equal(new Rect(700, 670, 300, 170), ScreenRect(All<LevelCard>()[2]));
        Assert.Equal(930f, ContentHeight);
        Assert.Equal(1f, Get<ScrollRect>("Scroll View").verticalNormalizedPosition);
    }

    [Fact]
    public void Menu_FiltersCombine()
    {
        Load("menu", 2f);

        // Option 2 is QUETE02, so only that quest's two levels remain; each later step narrows or
        // widens the previous filters rather than replacing them.
        Host.Select("QuestFilter", 2);
        Host.Wait(0.1f);
        Assert.Equal(new[] { CalculatorLevel, LockedLevel }, Levels());

        Host.Toggle("UnlockedToggle");
        Host.Wait(0.1f);
        Assert.Equal(new[] { CalculatorLevel }, Levels());

        Host.Select("TypeFilter", 1);
        Host.Wait(0.1f);
        // With the type filter added no level matches, and the content shrinks to 100 rather than
        // to zero.
        Assert.Empty(Levels());
        Assert.Equal(100f, ContentHeight);

        Host.Select("QuestFilter", 0);
        Host.Wait(0.1f);
        Assert.Equal(new[] { ShootingLevel }, Levels());
    }

    [Fact]
    public void Menu_ContentHeightFollowsRowsCellsAndSpacing()
    {
        Load("menu", 2f);

        Menu.SetCellSize(300, 400);
        Menu.SetColumns(1);
        Host.Wait(0.1f);
        // One column stacks the three cards: top padding 40, three 400-high cells, two 30 gaps and
        // bottom padding 40, giving 1340.
        Assert.Equal(40 + 3 * 400 + 2 * 30 + 40, ContentHeight);

        Menu.SetSpacing(0, 100);
        Host.Wait(0.1f);
        Assert.Equal(40 + 3 * 400 + 2 * 100 + 40, ContentHeight);
        // Card 1 is the second row, so its bottom edge is 880 - 40 - 400 - 100 - 400 = -60, below
        // the visible area.
        Assert.Equal(new Rect(40, 880 - 40 - 400 - 100 - 400, 300, 400), ScreenRect(All<LevelCard>()[1]));
    }

    [Fact]
    public void Menu_EscapeQuits_AndDebugKeysReloadSetColumnsAndLog()
    {
        bool quit = false;
        // The flag proves that Escape reaches Application.Quit, because the quitting event fires
        // on that call.
        Application.quitting += () => quit = true;
        Load("menu", 2f);

        Host.Key("space");
        // Without debugMode the space key logs no content height.
        Assert.False(Logged("ScrollRect - ContentH"));

        Menu.debugMode = true;
        Host.Key("2");
        Host.Wait(0.1f);
        // Key "2" switches to two columns, so card 2 wraps to the second row: 880 - 40 - 170 - 30
        // - 170 = 470.
        Assert.Equal(new Rect(40, 880 - 40 - 170 - 30 - 170, 300, 170), ScreenRect(All<LevelCard>()[2]));
        Host.Key("space");
        Assert.True(Logged("ScrollRect - ContentH: 930"));
        // Counting the regeneration messages before and after "r" shows that the reload builds the
        // cards exactly once more.
        int generated = Logs.Count(message => message.Contains("cartes générées"));
        Host.Key("r");
        Host.Wait(0.5f);
        Assert.Equal(generated + 1, Logs.Count(message => message.Contains("cartes générées")));

        Assert.False(quit);
        Host.Key("escape");
        Assert.True(quit);
    }

    [Fact]
    public void Menu_OnLevelCardClicked_ShowsLoadingAndLaunches()
    {
        Load("menu", 2f);

        // A null level is reported as an error and must not start loading.
        Menu.OnLevelCardClicked(null);
        Assert.Contains(Errors, e => e.Contains("Niveau null"));

        Menu.OnLevelCardClicked(LevelManager.Instance.GetLevel(ShootingLevel));
        Assert.Equal("Chargement de Tir : la nature des mots...", Text("LoadingText"));
        Host.Wait(0.05f);
        Assert.Equal("Player", ActiveScene);
    }

    [Fact]
    public void LevelCard_ShowsItsLevel_AndAClickLaunchesIt()
    {
        Load("menu", 2f);
        LevelCard[] cards = All<LevelCard>();

        Assert.Equal("Tir : la nature des mots", cards[0].titleText.text);
        Assert.Equal("TIR", cards[0].typeText.text);
        Assert.Equal("QUETE01", cards[0].questText.text);
        Assert.Same(cards[0].shootingIcon, cards[0].typeIcon.sprite);
        Assert.False(cards[0].lockedOverlay.activeSelf);
        Assert.Equal("CALCUL", cards[1].typeText.text);
        Assert.Same(cards[1].calculatorIcon, cards[1].typeIcon.sprite);
        Assert.True(cards[2].lockedOverlay.activeSelf);
        Assert.Equal(0.7f, cards[2].GetComponent<CanvasGroup>().alpha);
        Assert.Equal(Color.gray, cards[2].thumbnailImage.color);

        // (190, 750) lies inside card 0, which spans x 40 to 340 and y 670 to 840.
        Host.Click(190, 750);
        Host.Wait(0.05f);
        Assert.Equal("Player", ActiveScene);
    }

    [Fact]
    public void LevelCard_ThumbnailDownloaded_OrPlainColourOfItsTypeOnFailure()
    {
        Load("menu", 2f);
        LevelCard[] cards = All<LevelCard>();

        Assert.Equal(new Color(0.8f, 0.2f, 0.2f, 1f), cards[0].thumbnailImage.sprite.texture.GetPixels()[0]);
        Assert.Equal(new Color(0.2f, 0.6f, 0.8f, 1f), cards[1].thumbnailImage.sprite.texture.GetPixels()[0]);
        Assert.Equal(300, cards[1].thumbnailImage.sprite.texture.width);

        LevelData level = cards[0].GetLevelData();
        level.thumbnailUrl = FileUrl(Path.Combine(Application.streamingAssetsPath, "images", "gun.png"));
        // Re-initialising with a file URL to a 64-pixel-wide image replaces the 300-wide generated
        // colour texture once the download completes.
        cards[0].Initialize(level);
        Host.Wait(0.1f);
        Assert.Equal(64, cards[0].thumbnailImage.sprite.texture.width);
    }

    [Fact]
    public void LevelCard_HoverZooms_LockedCardsIgnoreClicks_AndRefresh()
    {
        Load("menu", 2f);
        LevelCard[] cards = All<LevelCard>();

        Host.Move(190, 750);
        Host.Wait(0.3f);
        Assert.Equal(1.05f, cards[0].transform.localScale.x, 3);
        Host.Move(190, 300);
        Host.Wait(0.3f);
        Assert.Equal(1f, cards[0].transform.localScale.x, 3);

        // (850, 750) falls on the locked card 2 (x 700 to 1000), and the scene check after the
        // next click shows that nothing was launched.
        Host.Click(850, 750);
        // Locking card 0 by hand makes a click on it, at the point that launched a level in the
        // earlier test, leave the menu scene active.
        cards[0].UpdateLockState(false);
        Assert.True(cards[0].lockedOverlay.activeSelf);
        Host.Click(190, 750);
        Host.Wait(0.05f);
        Assert.Equal("menu", ActiveScene);

        // RefreshCard re-reads the card's own LevelData object, so editing that object and
        // refreshing updates the title.
        cards[1].GetLevelData().title = "Nouveau titre";
        cards[1].RefreshCard();
        Assert.Equal("Nouveau titre", cards[1].titleText.text);
    }

    [Fact]
    public void Example_RefusesSelectOrToggleOnAnObjectWithoutThatControl()
    {
        TextWriter console = System.Console.Out;
        StringWriter output = new StringWriter();
        // Program.Main reads one command per line: the select on a text object and the toggle on a
        // dropdown are refused, while the valid select still filters to QUETE02.
        System.Console.SetIn(new StringReader("wait 2\nselect TitleText 1\ntoggle QuestFilter\nselect QuestFilter 2\nwait 0.1\n"));
        System.Console.SetOut(output);
        try
        {
            Program.Main(new[] { "menu" });
        }
        finally
        {
            // Console output is restored in finally so that a failing Main does not leave later
            // tests writing into this StringWriter.
            System.Console.SetOut(console);
        }

        Assert.Contains("Commande refusée (select TitleText 1)", output.ToString());
        Assert.Contains("Commande refusée (toggle QuestFilter)", output.ToString());
        Assert.Equal(new[] { CalculatorLevel, LockedLevel }, Levels());
    }

    private static string[] Levels()
    {
        return All<LevelCard>().Select(card => card.GetLevelData().id).ToArray();
    }
}

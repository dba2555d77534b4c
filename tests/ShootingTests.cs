/*
 * Play-mode tests of the shooting quiz run by GameManager and of the TargetZone components it
 * creates for each question's answers. The scene tests click zones and empty space in screen
 * pixels and read the feedback text, the answer texts of the current zones and the active scene;
 * the last two tests build zones and AnswerWithZone values directly, away from any scene. A click
 * on a zone opens feedback, and a click outside every zone while feedback is shown moves on to the
 * next question, or ends the level after the last one.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Quiz de tir (GameManager) et zones cibles
/// </summary>
public class ShootingTests : GameTest
{
    private static GameManager Game => Object.FindFirstObjectByType<GameManager>();

    /// <summary>
    /// Texts of the zones present at the moment of reading, so after each question change it lists
    /// the new question's answers.
    /// </summary>
    private static string[] Answers => All<TargetZone>().Select(zone => zone.GetAnswerText()).ToArray();

    [Fact]
    public void ShootingQuiz_FromAMenuCard_PlaysEveryQuestion_AndReturns()
    {
        Load("menu", 2f);
        // (190, 750) is inside the first menu card, which launches the shooting level.
        Host.Click(190, 750);
        Host.Wait(1f);
        Assert.Equal(new[] { "manger", "maison", "rapide" }, Answers);
        Assert.False(Game.IsFeedbackPanelActive());

        Host.Click(360, 540);
        Assert.True(Game.IsFeedbackPanelActive());
        Assert.Equal("BONNE RÉPONSE\n\n« Manger » exprime une action : c'est un verbe.", Text("FeedbackText"));

        Host.Click(960, 100);
        Assert.False(Game.IsFeedbackPanelActive());
        Assert.Equal(new[] { "un cheval", "des chevaux" }, Answers);

        // The same screen point now lies on a wrong answer of the second question.
        Host.Click(360, 540);
        Assert.Equal("MAUVAISE RÉPONSE\n\n« Chevaux » est le pluriel de « cheval ».", Text("FeedbackText"));
        Host.Click(960, 100);
        Host.Wait(0.05f);
        Assert.Equal("menu", ActiveScene);
    }

    [Fact]
    public void ShootingQuiz_ClickOutsideZones_ShowsNothing_AndWithoutLevelManagerStaysAtTheEnd()
    {
        Load("menu", 1.5f);
        LevelManager.Instance.LoadLevel(ShootingLevel);
        // Destroying LevelManager after the load lets the test check the end of the level when no
        // manager is left to return to the menu.
        Object.DestroyImmediate(LevelManager.Instance.gameObject);
        Host.Wait(1f);

        Assert.True(Game.IsPointOverTargetZone(new Vector2(1560, 540)));
        Assert.False(Game.IsPointOverTargetZone(new Vector2(960, 100)));
        Host.Click(960, 100);
        Assert.False(Game.IsFeedbackPanelActive());

        // Each pass answers one question and dismisses its feedback, so two passes finish the
        // level.
        for (int shot = 0; shot < 2; shot++)
        {
            Host.Click(1560, 540);
            Host.Click(960, 100);
        }
        Host.Wait(0.05f);
        Assert.Equal("Player", ActiveScene);
        Assert.Empty(All<TargetZone>());
    }

    [Fact]
    public void ShootingQuiz_MissingConfigUrlOrQuestions_LogsAndLeavesNoZones()
    {
        // Loading the Player scene directly, with no level chosen, leaves GameManager without a
        // config URL.
        Load("Player", 0.5f);
        Assert.Contains(Errors, e => e.Contains("Aucune URL de configuration"));
        Assert.Empty(All<TargetZone>());

        File.Delete(Path.Combine(CopyAssets(), "json", "quete01_shooting_smouth_questions.json"));
        StartShootingLevel();
        Assert.Contains(Errors, e => e.Contains("Erreur chargement") && e.Contains("questions"));
        Assert.Empty(All<TargetZone>());
    }

    [Fact]
    public void TargetZones_CreatedByGameManager_KnowTheirAnswerAndScreenArea()
    {
        StartShootingLevel();
        TargetZone[] zones = All<TargetZone>();

        Assert.True(zones[0].IsCorrectAnswer());
        Assert.False(zones[1].IsCorrectAnswer());
        Assert.Equal("zone2", zones[1].GetAnswer().zoneId);
        // The first zone's left edge lies between x 159 and 161 and its top edge between y 779 and
        // 781, in screen coordinates with y up.
        Assert.True(zones[0].IsPointInScreenZone(new Vector2(161, 779)));
        Assert.False(zones[0].IsPointInScreenZone(new Vector2(159, 779)));
        Assert.False(zones[0].IsPointInScreenZone(new Vector2(161, 781)));
    }

    [Fact]
    public void TargetZone_ConvertsScreenPointsWithPillarboxAndLetterbox()
    {
        TargetZone.SetReferenceResolution(1920, 1080);
        TargetZone zone = new GameObject("Zone").AddComponent<TargetZone>();
        zone.Initialize(AnswerWithZone.CreateFrom(new Answer { text = "a", isCorrect = true, zoneId = "z" }, new TargetZoneData { id = "z", x = 100, y = 100, width = 200, height = 100 }));

        // At the 1920 × 1080 reference, the zone's x 100 to 300 and y 100 to 200 counted from the
        // top become screen y 880 to 980, so (150, 930) is inside.
        Assert.True(zone.IsPointInScreenZone(new Vector2(150, 930)));
        Assert.False(zone.IsPointInScreenZone(new Vector2(50, 930)));

        Screen.SetResolution(2560, 1080, false);
        // At 2560 × 1080 the 320-pixel pillarbox shifts the zone to x 420 to 620, so 470 hits and
        // 150 misses.
        Assert.True(zone.IsPointInScreenZone(new Vector2(470, 930)));
        Assert.False(zone.IsPointInScreenZone(new Vector2(150, 930)));

        Screen.SetResolution(960, 720, false);
        // At 960 × 720 the scale is 0.5 below a 90-pixel top band, so the zone spans screen y 530
        // to 580 and y 555 hits.
        Assert.True(zone.IsPointInScreenZone(new Vector2(75, 720 - 90 - 75)));
        Assert.False(zone.IsPointInScreenZone(new Vector2(75, 720 - 75)));

        // With a zero reference resolution the check at 1920 × 1080 still finds (150, 930) inside.
        TargetZone.SetReferenceResolution(0, 0);
        Screen.SetResolution(1920, 1080, false);
        Assert.True(zone.IsPointInScreenZone(new Vector2(150, 930)));
    }

    [Fact]
    public void AnswerWithZone_AndZone_Helpers()
    {
        AnswerWithZone answer = AnswerWithZone.CreateFrom(new Answer { text = "b", isCorrect = false, zoneId = "z", choiceIndex = 2 }, new TargetZoneData { x = 10, y = 20, width = 30, height = 40 });

        Assert.Equal(2, answer.choiceIndex);
        // Zone bounds include their far edges: x 10 + 30 = 40 and y 20 + 40 = 60 still hit, while
        // 41 misses; these coordinates are not flipped.
        Assert.True(answer.IsPointInZone(new Vector2(40, 60)));
        Assert.False(answer.IsPointInZone(new Vector2(41, 60)));
        Assert.Equal(new Vector2(25, 40), answer.zone.GetCenter());
        Assert.Contains("INCORRECTE", answer.GetDebugInfo());
        // An AnswerWithZone built without a zone reports every point as outside.
        Assert.False(new AnswerWithZone().IsPointInZone(Vector2.zero));
    }
}

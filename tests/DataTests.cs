/*
 * Checks that JsonUtility fills the configuration classes from partial JSON and that every field
 * the JSON leaves out keeps its initial value. One test parses six payloads in turn: game
 * configuration, questions, calculator data, dialogues, the simple JSON format, the main scene and
 * the levels list. Each payload sets only a few fields, so each assert either reads a parsed value
 * back or pins a default that the data classes must keep.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Les classes de configuration se lisent depuis le JSON en gardant leurs valeurs par défaut
/// </summary>
public class DataTests : GameTest
{
    [Fact]
    public void ConfigurationData_ParsesFromJson_KeepingFieldDefaults()
    {
        // Only questionsUrl, resolution, gunConfig.gunSize, ledSize and one target zone are given,
        // so fadeSpeed 5, boundary maxX 1820, ledSpacing 50, green LEDs, centred question text, a
        // hover panel 500 wide and the feedback message are all expected defaults.
        GameConfigWrapper wrapper = JsonUtility.FromJson<GameConfigWrapper>(
            "{\"gameConfig\": {\"questionsUrl\": \"q.json\", \"resolution\": {\"width\": 1280, \"height\": 720}," +
            " \"gunConfig\": {\"gunSize\": {\"x\": 10, \"y\": 20}}, \"uiConfig\": {\"ledConfig\": {\"ledSize\": 12}}," +
            " \"targetZones\": [{\"id\": \"z\", \"x\": 1, \"y\": 2, \"width\": 3, \"height\": 4}]}}");
        GameConfigData config = wrapper.gameConfig;

        Assert.Equal("q.json", config.questionsUrl);
        Assert.Equal(720, config.resolution.height);
        Assert.Equal(new Vector2(10, 20), config.gunConfig.gunSize);
        Assert.Equal(5f, config.gunConfig.fadeSpeed);
        Assert.Equal(1820f, config.gunConfig.boundary.maxX);
        Assert.Equal(12f, config.uiConfig.ledConfig.ledSize);
        Assert.Equal(50f, config.uiConfig.ledConfig.ledSpacing);
        Assert.Equal(Color.green, config.uiConfig.ledConfig.defaultGreenColor);
        Assert.Equal(TMPro.TextAlignmentOptions.Center, config.uiConfig.questionDisplay.alignment);
        Assert.Equal(500f, config.uiConfig.hoverPanelSize.ToVector2().x);
        Assert.Equal("BONNE RÉPONSE", config.feedbackMessages.correctAnswerMessage);
        // The top-level gunSize is a separate field from gunConfig.gunSize: the JSON sets only the
        // nested one to 10x20, so this one must stay 120x80.
        Assert.Equal(new Vector2(120f, 80f), config.gunSize);
        Assert.Equal(4, config.targetZones[0].height);

        // usePercentage is given but minCorrectPercentage is not, so the 50 asserted below is its
        // default.
        QuestionsWrapper questions = JsonUtility.FromJson<QuestionsWrapper>(
            "{\"successConfig\": {\"usePercentage\": true}, \"questions\": [{\"id\": 7, \"answers\": [{\"text\": \"oui\", \"isCorrect\": true}]}]}");
        Assert.Equal(50, questions.successConfig.minCorrectPercentage);
        Assert.True(questions.questions[0].answers[0].isCorrect);

        // The calculator data wraps the game configuration one level deeper
        // (gameConfig.gameConfig), and the missing feedbackMessages object still gets its default
        // incorrect-answer text.
        CalculatorGameData calculator = JsonUtility.FromJson<CalculatorGameData>(
            "{\"gameConfig\": {\"gameConfig\": {\"questionsUrl\": \"c.json\"}}, \"questions\": [{\"id\": 1, \"correctAnswerMin\": 2.5, \"points\": 3}]}");
        Assert.Equal(2.5f, calculator.questions[0].correctAnswerMin);
        Assert.Equal("MAUVAISE RÉPONSE", calculator.gameConfig.gameConfig.feedbackMessages.incorrectAnswerMessage);
        // An empty JSON object for intro must still give an instance, not null.
        Assert.NotNull(JsonUtility.FromJson<DialoguesData>("{\"dialogues\": {\"intro\": {}}}").dialogues.intro);

        // In this format feedbackMessages sits under uiConfig. An empty ledConfig still gets
        // spacing 50, and setting only separator keeps the default correct-answer message.
        SimpleJSONData simple = JsonUtility.FromJson<SimpleJSONData>(
            "{\"gameConfig\": {\"calculatorConfig\": {\"displayTextSize\": 20, \"size\": {\"x\": 4, \"y\": 5}}, \"uiConfig\": {\"ledConfig\": {}, \"feedbackMessages\": {\"separator\": \" - \"}}," +
            " \"calculatorButtons\": [{\"buttonId\": \"b7\", \"position\": {\"x\": 1, \"y\": 2}}]}, \"questions\": [{\"question\": \"2+2\", \"correctAnswerMax\": 4}]}");
        Assert.Equal(20, simple.gameConfig.calculatorConfig.displayTextSize);
        Assert.Equal(5f, simple.gameConfig.calculatorConfig.size.y);
        Assert.Equal(50f, simple.gameConfig.uiConfig.ledConfig.ledSpacing);
        Assert.Equal(" - ", simple.gameConfig.uiConfig.feedbackMessages.separator);
        Assert.Equal("BONNE RÉPONSE", simple.gameConfig.uiConfig.feedbackMessages.correctAnswerMessage);
        Assert.Equal(2f, simple.gameConfig.calculatorButtons[0].position.y);
        Assert.Equal(4f, simple.questions[0].correctAnswerMax);
        // ToUnityColor copies r straight across, so r = 1 stays 1 and is not scaled by 255.
        Assert.Equal(1f, new SimpleColor { r = 1, a = 1 }.ToUnityColor().r);

        MainSceneConfigWrapper main = JsonUtility.FromJson<MainSceneConfigWrapper>(
            "{\"mainSceneConfig\": {\"background\": {\"type\": \"image\", \"url\": \"fond.png\"}, \"mapEntries\": [{\"id\": \"e\", \"position\": {\"x\": 3, \"y\": 4}, \"size\": {\"x\": 5, \"y\": 6}}]}}");
        Assert.Equal("fond.png", main.mainSceneConfig.background.url);
        Assert.Equal(4f, main.mainSceneConfig.mapEntries[0].position.y);
        Assert.Equal(5f, main.mainSceneConfig.mapEntries[0].size.x);

        // Extensions, isEnabled and returnToMapId are missing from the JSON, so ".json", ".jpg",
        // true and "map_Q0J1" are all defaults.
        LevelsConfig levels = JsonUtility.FromJson<LevelsConfig>(
            "{\"gameTitle\": \"Titre\", \"dialogueConfig\": {}, \"levels\": [{\"id\": \"n1\", \"unlockRequirements\": {\"requiredLevels\": [\"n0\"]}}]}");
        Assert.Equal(".json", levels.extensionJson);
        Assert.Equal(".jpg", levels.extensionThumbnails);
        Assert.True(levels.levels[0].isEnabled);
        Assert.Equal("map_Q0J1", levels.levels[0].returnToMapId);
        Assert.Equal("n0", levels.levels[0].unlockRequirements.requiredLevels[0]);
    }
}

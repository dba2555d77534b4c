/*
 * Runs the shooting game's question loop. Start builds a hidden feedback panel, then a coroutine
 * reads the config URL from PlayerPrefs, loads the level config and then the question list through
 * LoadJson, passes crosshair and gun settings to their managers and shows question 0. Each
 * question replaces currentZones with one TargetZone child per answer whose zoneId matches a
 * configured zone. Update handles a left click as a two-state step: with the panel hidden, a hit
 * zone shows feedback; with it shown, the click hides it and advances, or ends the level after the
 * last question. A failed load logs an error and stops, leaving no zones to click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.InputSystem;
using TMPro;

/// <summary>
/// Gestionnaire du jeu de tir : charge la configuration du niveau et ses questions,
/// crée une zone cible par réponse, transmet les réglages au viseur et au pistolet,
/// affiche le feedback après chaque tir puis passe à la question suivante
/// </summary>
public class GameManager : MonoBehaviour
{
    private GameConfigData gameConfig;
    private Question[] questions;
    /// <summary>
    /// Stays at -1 until ShowQuestion first runs.
    /// </summary>
    private int currentQuestionIndex = -1;
    /// <summary>
    /// These zones are owned by this manager and destroyed whenever the question changes or the
    /// level ends.
    /// </summary>
    private readonly List<TargetZone> currentZones = new List<TargetZone>();
    private GameObject feedbackPanel;
    private TextMeshProUGUI feedbackText;

    void Start()
    {
        // The panel is built before loading starts.
        CreateFeedbackPanel();
        StartCoroutine(LoadGame());
    }

    /// <summary>
    /// Charge la configuration du niveau (GameConfigUrl) puis ses questions
    /// </summary>
    private IEnumerator LoadGame()
    {
        // A missing key returns the empty default and stops the load.
        string configUrl = PlayerPrefs.GetString("GameConfigUrl", "");
        if (string.IsNullOrEmpty(configUrl))
        {
            Debug.LogError("[GameManager] Aucune URL de configuration (GameConfigUrl)");
            yield break;
        }

        GameConfigWrapper wrapper = null;
        // Yielding the nested enumerator resumes only after it finishes; the callback runs only on
        // success, so wrapper stays null after any failure.
        yield return LoadJson<GameConfigWrapper>(configUrl, loaded => wrapper = loaded);
        // The null-conditional covers both a failed load and a file without a gameConfig field.
        gameConfig = wrapper?.gameConfig;
        if (gameConfig == null)
        {
            Debug.LogError($"[GameManager] Configuration de jeu absente: {configUrl}");
            yield break;
        }

        if (gameConfig.resolution != null)
        {
            TargetZone.SetReferenceResolution(gameConfig.resolution.width, gameConfig.resolution.height);
        }

        // Settings are applied before the questions are fetched, so they take effect even if the
        // question load fails.
        ApplyPlayerSettings();

        QuestionsWrapper questionsWrapper = null;
        // ResolveUrl turns a STREAMING_ASSETS/ path into a local file URL and leaves other URLs
        // unchanged.
        yield return LoadJson<QuestionsWrapper>(GeneralConfigManager.ResolveUrl(gameConfig.questionsUrl), loaded => questionsWrapper = loaded);
        questions = questionsWrapper?.questions;
        if (questions == null || questions.Length == 0)
        {
            Debug.LogError($"[GameManager] Aucune question chargée: {gameConfig.questionsUrl}");
            yield break;
        }

        ShowQuestion(0);
    }

    /// <summary>
    /// Télécharge et désérialise un fichier JSON ; les erreurs sont journalisées
    /// </summary>
    private IEnumerator LoadJson<T>(string url, System.Action<T> onLoaded)
    {
        Debug.Log($"[GameManager] Chargement: {url}");

        // The using block disposes the request on every exit, including the early yield break.
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"[GameManager] Erreur chargement {url}: {www.error}");
                yield break;
            }

            try
            {
                // The callback runs inside the try, so an exception it throws is also logged as a
                // parsing error.
                onLoaded(JsonUtility.FromJson<T>(www.downloadHandler.text));
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[GameManager] Erreur parsing JSON {url}: {e.Message}");
            }
        }
    }

    /// <summary>
    /// Transmet les réglages du viseur et du pistolet aux managers présents dans la scène
    /// </summary>
    private void ApplyPlayerSettings()
    {
        // Each manager is optional; a missing one is skipped.
        CrosshairManager crosshairManager = FindFirstObjectByType<CrosshairManager>();
        if (crosshairManager != null)
        {
            // The crosshair config is passed as is, with no null check here.
            crosshairManager.ApplyCrosshairConfig(gameConfig.crosshairConfig);
            if (gameConfig.assets != null && !string.IsNullOrEmpty(gameConfig.assets.crosshair))
            {
                crosshairManager.LoadCrosshairFromURL(GeneralConfigManager.ResolveUrl(gameConfig.assets.crosshair));
            }
        }

        GunSpriteManager gunSpriteManager = FindFirstObjectByType<GunSpriteManager>();
        if (gunSpriteManager != null)
        {
            // Size and boundary depend on gunConfig, but the gun sprite loads from assets whether
            // or not gunConfig exists.
            if (gameConfig.gunConfig != null)
            {
                gunSpriteManager.SetGunSize(gameConfig.gunConfig.gunSize);
                gunSpriteManager.SetBoundaryConfiguration(gameConfig.gunConfig.boundary);
            }
            if (gameConfig.assets != null && !string.IsNullOrEmpty(gameConfig.assets.gun))
            {
                gunSpriteManager.LoadGunFromURL(GeneralConfigManager.ResolveUrl(gameConfig.assets.gun));
            }
        }
    }

    /// <summary>
    /// Affiche une question : une zone cible par réponse, à la place des zones précédentes
    /// </summary>
    private void ShowQuestion(int index)
    {
        // Old zones are removed before the index moves, so stale zones never stay in the hit test.
        ClearZones();
        currentQuestionIndex = index;

        Question question = questions[index];
        Debug.Log($"[GameManager] Question {index + 1}/{questions.Length}: {question.question}");

        foreach (Answer answer in question.answers)
        {
            // Find returns the first zone with a matching id, and a null zone list yields null; an
            // answer without a zone gets no target, so a question whose answers all miss cannot be
            // answered.
            TargetZoneData zone = gameConfig.targetZones?.Find(z => z.id == answer.zoneId);
            if (zone == null)
            {
                Debug.LogWarning($"[GameManager] Zone '{answer.zoneId}' introuvable pour la réponse '{answer.text}'");
                continue;
            }

            GameObject zoneObj = new GameObject($"TargetZone_{zone.id}");
            // Zones are children of this manager's object; false keeps their local transform
            // values.
            zoneObj.transform.SetParent(transform, false);
            TargetZone targetZone = zoneObj.AddComponent<TargetZone>();
            targetZone.Initialize(AnswerWithZone.CreateFrom(answer, zone));
            currentZones.Add(targetZone);
        }
    }

    private void ClearZones()
    {
        foreach (TargetZone zone in currentZones)
        {
            // Destroy takes effect later in the frame, but the list is cleared at once, so
            // destroyed zones are no longer tested.
            Destroy(zone.gameObject);
        }
        currentZones.Clear();
    }

    void Update()
    {
        // wasPressedThisFrame reacts only to the press edge, so holding the button does not repeat
        // a shot; Mouse.current is null when no mouse exists.
        if (Mouse.current == null || !Mouse.current.leftButton.wasPressedThisFrame)
        {
            return;
        }

        // This check comes first, so a click over a zone while feedback is shown advances the game
        // instead of answering again.
        if (IsFeedbackPanelActive())
        {
            // Clic pendant le feedback : question suivante, ou retour après la dernière
            feedbackPanel.SetActive(false);
            // With 3 questions and index 2, 3 < 3 is false, so the level ends.
            if (currentQuestionIndex + 1 < questions.Length)
            {
                ShowQuestion(currentQuestionIndex + 1);
            }
            else
            {
                ClearZones();
                Debug.Log("[GameManager] Toutes les questions sont terminées");
                // Without a LevelManager, zones are cleared and the panel stays hidden, and later
                // clicks hit nothing.
                if (LevelManager.Instance != null)
                {
                    LevelManager.Instance.ReturnToMap();
                }
            }
            return;
        }

        Vector2 clickPosition = Mouse.current.position.ReadValue();
        // When zones overlap, the first one in answer order wins.
        TargetZone hitZone = currentZones.Find(zone => zone.IsPointInScreenZone(clickPosition));
        if (hitZone != null)
        {
            ShowFeedback(hitZone.IsCorrectAnswer());
        }
    }

    /// <summary>
    /// Affiche le résultat du tir suivi de l'explication de la question
    /// </summary>
    private void ShowFeedback(bool isCorrect)
    {
        FeedbackMessagesConfig messages = gameConfig.feedbackMessages;
        string result = isCorrect ? messages.correctAnswerMessage : messages.incorrectAnswerMessage;
        // The result message, separator and explanation are joined with nothing added between
        // them.
        feedbackText.text = result + messages.separator + questions[currentQuestionIndex].explanation;
        feedbackPanel.SetActive(true);

        Debug.Log($"[GameManager] Réponse {(isCorrect ? "correcte" : "incorrecte")} à la question {currentQuestionIndex + 1}");
    }

    /// <summary>
    /// Crée le panel de feedback sur le Canvas de la scène, masqué par défaut
    /// </summary>
    private void CreateFeedbackPanel()
    {
        // The first Canvas found is used; in the Player scene built by Scenes that is the one
        // named "Canvas".
        Canvas canvas = FindFirstObjectByType<Canvas>();
        if (canvas == null)
        {
            Debug.LogError("[GameManager] Aucun Canvas trouvé pour le panel de feedback");
            return;
        }

        feedbackPanel = new GameObject("FeedbackPanel");
        feedbackPanel.transform.SetParent(canvas.transform, false);

        RectTransform panelRect = feedbackPanel.AddComponent<RectTransform>();
        panelRect.anchorMin = new Vector2(0.5f, 0.5f);
        panelRect.anchorMax = new Vector2(0.5f, 0.5f);
        panelRect.pivot = new Vector2(0.5f, 0.5f);
        // The panel is a fixed 800x400 box centred on the canvas.
        panelRect.sizeDelta = new Vector2(800, 400);

        Image panelBg = feedbackPanel.AddComponent<Image>();
        panelBg.color = new Color(0, 0, 0, 0.8f);

        GameObject textObj = new GameObject("FeedbackText");
        textObj.transform.SetParent(feedbackPanel.transform, false);

        RectTransform textRect = textObj.AddComponent<RectTransform>();
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        // The text fills the panel with a 20-unit margin on every side, 760x360 in all.
        textRect.offsetMin = new Vector2(20, 20);
        textRect.offsetMax = new Vector2(-20, -20);

        feedbackText = textObj.AddComponent<TextMeshProUGUI>();
        feedbackText.text = "";
        feedbackText.color = Color.white;
        feedbackText.alignment = TextAlignmentOptions.Center;

        // The panel starts hidden, so IsFeedbackPanelActive is false until the first hit.
        feedbackPanel.SetActive(false);
    }

    /// <summary>
    /// Indique si le panel de feedback est affiché
    /// </summary>
    public bool IsFeedbackPanelActive()
    {
        // activeSelf reads the panel's own flag, whatever the state of its parents.
        return feedbackPanel != null && feedbackPanel.activeSelf;
    }

    /// <summary>
    /// Indique si un point écran est sur l'une des zones cibles de la question en cours
    /// </summary>
    public bool IsPointOverTargetZone(Vector2 screenPoint)
    {
        // Uses the same hit test as Update, but reports whether any zone contains the point rather
        // than which one.
        return currentZones.Exists(zone => zone.IsPointInScreenZone(screenPoint));
    }
}

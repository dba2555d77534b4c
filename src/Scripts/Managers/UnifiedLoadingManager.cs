using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;

/// <summary>
/// Écran de chargement commun à toutes les scènes.
/// Construit son propre Canvas (overlay, au premier plan) avec un panel et un message, masqué par défaut.
/// </summary>
public class UnifiedLoadingManager : MonoBehaviour
{
    private GameObject loadingCanvasObject;
    private TextMeshProUGUI loadingText;

    // Singleton pattern
    public static UnifiedLoadingManager Instance { get; private set; }

    void Awake()
    {
        // Singleton
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            CreateLoadingCanvas();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Crée le Canvas de chargement : panel plein écran et texte centré
    /// </summary>
    private void CreateLoadingCanvas()
    {
        loadingCanvasObject = new GameObject("UnifiedLoadingCanvas");
        loadingCanvasObject.transform.SetParent(transform, false);

        Canvas canvas = loadingCanvasObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = 1000;

        CanvasScaler scaler = loadingCanvasObject.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1920, 1080);

        // Panel de fond
        GameObject panelObj = new GameObject("LoadingPanel");
        panelObj.transform.SetParent(loadingCanvasObject.transform, false);

        RectTransform panelRect = panelObj.AddComponent<RectTransform>();
        panelRect.anchorMin = Vector2.zero;
        panelRect.anchorMax = Vector2.one;
        panelRect.offsetMin = Vector2.zero;
        panelRect.offsetMax = Vector2.zero;

        Image panelImage = panelObj.AddComponent<Image>();
        panelImage.color = new Color(0, 0, 0, 0.9f);

        // Message
        GameObject textObj = new GameObject("LoadingText");
        textObj.transform.SetParent(panelObj.transform, false);

        RectTransform textRect = textObj.AddComponent<RectTransform>();
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        textRect.offsetMin = Vector2.zero;
        textRect.offsetMax = Vector2.zero;

        loadingText = textObj.AddComponent<TextMeshProUGUI>();
        loadingText.text = "";
        loadingText.fontSize = 36;
        loadingText.color = Color.white;
        loadingText.alignment = TextAlignmentOptions.Center;

        // Masqué par défaut
        loadingCanvasObject.SetActive(false);
    }

    /// <summary>
    /// Affiche l'écran de chargement avec un message
    /// </summary>
    public static void ShowLoading(string message, LoadingContext context)
    {
        if (Instance == null)
        {
            Debug.LogWarning("[UnifiedLoadingManager] Aucune instance, écran de chargement non affiché");
            return;
        }

        Instance.loadingText.text = message;
        Instance.loadingCanvasObject.SetActive(true);
        Debug.Log($"[UnifiedLoadingManager] Chargement ({context}): {message}");
    }

    /// <summary>
    /// Masque l'écran de chargement après un délai (en secondes)
    /// </summary>
    public static void HideLoadingAfterDelay(float seconds)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.StartCoroutine(Instance.HideAfterDelay(seconds));
    }

    /// <summary>
    /// Charge une scène de map derrière l'écran de chargement, masqué une fois la scène chargée
    /// </summary>
    public static void LoadMapScene(string sceneName)
    {
        ShowLoading("Chargement de la carte...", LoadingContext.Map);
        SceneManager.LoadScene(sceneName);

        if (Instance != null)
        {
            Instance.StartCoroutine(Instance.HideWhenSceneLoaded(sceneName));
        }
    }

    private IEnumerator HideAfterDelay(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Hide();
    }

    private IEnumerator HideWhenSceneLoaded(string sceneName)
    {
        // La scène se charge à la frame suivante, même si elle porte le nom de la scène active
        yield return null;

        while (SceneManager.GetActiveScene().name != sceneName)
        {
            yield return null;
        }

        Debug.Log($"[UnifiedLoadingManager] Scène '{sceneName}' chargée");
        Hide();
    }

    private void Hide()
    {
        loadingCanvasObject.SetActive(false);
    }
}

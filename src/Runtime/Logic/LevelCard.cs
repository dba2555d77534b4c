using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

/// <summary>
/// Shows one LevelData as a clickable card. A click launches the level through the Button listener
/// added in SetupCardInteraction.
/// </summary>
public class LevelCard : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Header("UI Components")]
    public Image thumbnailImage;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionText; // Sera masqué pour l'instant
    public TextMeshProUGUI typeText;
    public TextMeshProUGUI questText;
    public TextMeshProUGUI difficultyText;   // Sera masqué pour l'instant
    public GameObject lockedOverlay;
    public Image typeIcon;
    public Button cardButton;
    
    [Header("Icons")]
    public Sprite shootingIcon;
    public Sprite calculatorIcon;
    public Sprite lockedIcon;
    
    [Header("Visual Effects")]
    public float hoverScale = 1.05f;
    public float animationDuration = 0.2f;
    public Color enabledColor = Color.white;
    public Color disabledColor = Color.gray;
    
    private LevelData levelData;
    private Vector3 originalScale;
    private bool isInteractable = true;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Owned by this card, whether it came from the download or the generated fallback. OnDestroy
    /// frees it together with its texture.
    /// </summary>
    private Sprite thumbnailSprite; // Miniature créée par la carte, libérée à sa destruction

    /// <summary>
    /// Initialisation Unity - appelée automatiquement
    /// </summary>
    private void Awake()
    {
        // Sauvegarder l'échelle originale
        originalScale = transform.localScale;
        
        // Récupérer ou ajouter un CanvasGroup
        canvasGroup = GetComponent<CanvasGroup>();
        // Ensures a CanvasGroup exists so that the locked state can dim the card.
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        
        // Ajouter un Button si pas présent
        if (cardButton == null)
        {
            cardButton = GetComponent<Button>();
            if (cardButton == null)
            {
                cardButton = gameObject.AddComponent<Button>();
            }
        }
    }

    /// <summary>
    /// Initialise la carte avec les données d'un niveau
    /// </summary>
    public void Initialize(LevelData level)
    {
        // Assigned before the null check, so a null argument also clears any earlier data, and
        // GetLevelData then returns null.
        levelData = level;
        
        if (levelData == null)
        {
            Debug.LogError("LevelCard: Données de niveau nulles !");
            return;
        }
        
        // Configuration de l'affichage
        SetupCardVisuals();
        
        // Configuration de l'interaction
        SetupCardInteraction();
        
        // Charger la miniature
        string thumbnailUrl = LevelManager.Instance != null ? LevelManager.Instance.GetLevelThumbnailUrl(levelData) : null;
        // The thumbnail is downloaded only when LevelManager exists and yields a non-empty URL.
        // Otherwise the image keeps whatever sprite it already had.
        if (!string.IsNullOrEmpty(thumbnailUrl))
        {
            StartCoroutine(LoadThumbnail(thumbnailUrl));
        }
        
        // MASQUER les textes non utilisés pour l'instant
        if (descriptionText) descriptionText.gameObject.SetActive(false);
        if (difficultyText) difficultyText.gameObject.SetActive(false);
        
        Debug.Log($"LevelCard initialisée : {levelData.title}");
    }

    /// <summary>
    /// Configure l'aspect visuel de la carte
    /// </summary>
    private void SetupCardVisuals()
    {
        // Titre
        if (titleText != null)
        {
            titleText.text = levelData.title;
        }
        
        // Type
        if (typeText != null)
        {
            typeText.text = GetDisplayType(levelData.type);
        }
        
        // Quête
        if (questText != null)
        {
            // A null questId shows as empty text. For example, "quete01" is shown as "QUETE01".
            questText.text = levelData.questId?.ToUpper() ?? "";
        }
        
        // Icône de type
        if (typeIcon != null)
        {
            typeIcon.sprite = GetTypeIcon(levelData.type);
        }
        
        // État de verrouillage
        SetCardEnabledState(levelData.isEnabled);
    }

    /// <summary>
    /// Configure l'interaction utilisateur
    /// </summary>
    private void SetupCardInteraction()
    {
        // Kept equal to levelData.isEnabled. SetCardEnabledState sets the same value.
        isInteractable = levelData.isEnabled;
        
        if (cardButton != null)
        {
            cardButton.interactable = isInteractable;
            // Listeners are cleared before adding so that RefreshCard and UpdateLockState can run
            // repeatedly without stacking handlers. Otherwise one click would launch the level
            // several times.
            cardButton.onClick.RemoveAllListeners();
            cardButton.onClick.AddListener(OnCardClicked);
        }
        
        // Afficher l'overlay de verrouillage
        if (lockedOverlay != null)
        {
            lockedOverlay.SetActive(!levelData.isEnabled);
        }
    }

    /// <summary>
    /// Charge la miniature du niveau depuis l'URL
    /// </summary>
    private System.Collections.IEnumerator LoadThumbnail(string url)
    {
        if (thumbnailImage == null)
        {
            Debug.LogWarning($"[LevelCard] ThumbnailImage non assigné pour {levelData.title} !");
            yield break;
        }

        Debug.Log($"[LevelCard] Chargement thumbnail pour {levelData.title}: {url}");

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();
            
            if (www.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                // The rect covers the whole downloaded texture, and the pivot is at its centre.
                Sprite sprite = Sprite.Create(texture, 
                    new Rect(0, 0, texture.width, texture.height), 
                    new Vector2(0.5f, 0.5f));
                thumbnailImage.sprite = sprite;
                thumbnailSprite = sprite;
                
                Debug.Log($"[LevelCard] ✅ Thumbnail chargé avec succès pour {levelData.title}");
            }
            else
            {
                Debug.LogWarning($"[LevelCard] ❌ Erreur chargement thumbnail pour {levelData.title}:");
                Debug.LogWarning($"[LevelCard]    URL: {url}");
                Debug.LogWarning($"[LevelCard]    Erreur: {www.error}");
                Debug.LogWarning($"[LevelCard]    Code HTTP: {www.responseCode}");
                
                // Charger un placeholder en cas d'erreur
                LoadFallbackThumbnail();
            }
        }
    }

    /// <summary>
    /// Charge une image par défaut en cas d'erreur
    /// </summary>
    private void LoadFallbackThumbnail()
    {
        if (thumbnailImage == null) return;
        
        // Créer une texture colorée simple selon le type
        Texture2D fallbackTexture = new Texture2D(300, 200);
        Color bgColor = GetTypeColor(levelData.type);
        
        // Remplir avec une couleur de fond simple
        Color[] pixels = new Color[300 * 200];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = bgColor;
        }
        
        fallbackTexture.SetPixels(pixels);
        // Apply uploads the pixels to the GPU. Without it the sprite would not show the fill.
        fallbackTexture.Apply();
        
        Sprite fallbackSprite = Sprite.Create(fallbackTexture, 
            new Rect(0, 0, 300, 200), 
            new Vector2(0.5f, 0.5f));
        thumbnailImage.sprite = fallbackSprite;
        thumbnailSprite = fallbackSprite;
    }

    /// <summary>
    /// Active ou désactive l'état de la carte
    /// </summary>
    private void SetCardEnabledState(bool enabled)
    {
        // Gestion du CanvasGroup
        if (canvasGroup != null)
        {
            // Locked cards are dimmed to 0.7. OnPointerExit restores this same value.
            canvasGroup.alpha = enabled ? 1f : 0.7f;
        }
        
        // Gestion visuelle
        Color targetColor = enabled ? enabledColor : disabledColor;
        if (thumbnailImage != null)
        {
            thumbnailImage.color = targetColor;
        }
        
        // Interaction
        isInteractable = enabled;
    }

    /// <summary>
    /// Retourne le type d'affichage formaté
    /// </summary>
    private string GetDisplayType(string type)
    {
        // Matching ignores case, so "Shooting" gives "TIR". Unknown types are shown uppercased, so
        // "puzzle" gives "PUZZLE". type must not be null.
        switch (type.ToLower())
        {
            case "shooting":
                return "TIR";
            case "calculator":
                return "CALCUL";
            default:
                return type.ToUpper();
        }
    }

    /// <summary>
    /// Retourne l'icône correspondant au type de niveau
    /// </summary>
    private Sprite GetTypeIcon(string type)
    {
        // An unknown type yields null, which clears the icon.
        switch (type.ToLower())
        {
            case "shooting":
                return shootingIcon;
            case "calculator":
                return calculatorIcon;
            default:
                return null;
        }
    }

    /// <summary>
    /// Retourne la couleur associée au type de niveau
    /// </summary>
    private Color GetTypeColor(string type)
    {
        switch (type.ToLower())
        {
            case "shooting":
                return new Color(0.8f, 0.2f, 0.2f, 1f);
            case "calculator":
                return new Color(0.2f, 0.6f, 0.8f, 1f);
            default:
                return Color.gray;
        }
    }

    /// <summary>
    /// Gestion du clic rapide (bouton)
    /// </summary>
    private void OnCardClicked()
    {
        // Locked cards and cards without data never launch.
        if (!isInteractable || levelData == null)
        {
            Debug.LogWarning("Carte non cliquable ou données manquantes");
            return;
        }
        
        // Démarrer l'animation de clic
        StartCoroutine(ClickAnimation());
        
        // Lancer le niveau
        LaunchLevel(levelData);
    }
    
    /// <summary>
    /// Checks the managers in a fixed order. When one is not ready, a wait coroutine calls
    /// LaunchLevel again, and every check is re-run from the top.
    /// </summary>
    private void LaunchLevel(LevelData levelData)
{
    DebugLogger.LogInfo($"Lancement du niveau: {levelData.title}", "LevelCard");
    
    // ✨ UTILISER D'ABORD LEVELMANAGER pour charger tout
    if (LevelManager.Instance == null)
    {
        DebugLogger.LogError("LevelManager introuvable !", "LevelCard");
        return;
    }
    
    // ✨ DEMANDER À LEVELMANAGER DE S'ASSURER QU'IL EST PRÊT
    if (!LevelManager.Instance.IsConfigurationLoaded())
    {
        DebugLogger.LogError("LevelManager pas encore chargé ! Attente...", "LevelCard");
        StartCoroutine(WaitForLevelManagerThenLaunch(levelData));
        return;
    }
    
    // ✨ VÉRIFIER LES AUTRES MANAGERS
    if (GeneralConfigManager.Instance == null)
    {
        DebugLogger.LogError("GeneralConfigManager introuvable !", "LevelCard");
        return;
    }
    
    if (!GeneralConfigManager.Instance.IsConfigLoaded())
    {
        DebugLogger.LogError("GeneralConfigManager pas encore chargé ! Attente...", "LevelCard");
        StartCoroutine(WaitForGeneralConfigThenLaunch(levelData));
        return;
    }
    
    // ✨ TOUT EST PRÊT, LANCER LE NIVEAU
    DebugLogger.LogInfo("Tous les managers sont prêts, lancement...", "LevelCard");
    LevelManager.Instance.LoadLevel(levelData.id);
}

    // ✨ Coroutines pour attendre que les managers soient prêts
private System.Collections.IEnumerator WaitForLevelManagerThenLaunch(LevelData levelData)
{
    DebugLogger.LogWarning("Attente de LevelManager...", "LevelCard");
    
    // Polls every 0.1 s for at most 5 s, which is about 50 polls. elapsed counts the nominal
    // waits, not real time. LevelManager.Instance must stay non-null while this runs.
    float timeout = 5f;
    float elapsed = 0f;
    
    while (!LevelManager.Instance.IsConfigurationLoaded() && elapsed < timeout)
    {
        yield return new WaitForSeconds(0.1f);
        elapsed += 0.1f;
    }
    
    if (LevelManager.Instance.IsConfigurationLoaded())
    {
        DebugLogger.LogInfo("LevelManager prêt, relance...", "LevelCard");
        LaunchLevel(levelData);
    }
    else
    {
        DebugLogger.LogError($"Timeout : LevelManager toujours pas prêt après {timeout}s", "LevelCard");
    }
}

private System.Collections.IEnumerator WaitForGeneralConfigThenLaunch(LevelData levelData)
{
    DebugLogger.LogWarning("Attente de GeneralConfigManager...", "LevelCard");
    
    float timeout = 5f;
    float elapsed = 0f;
    
    while (!GeneralConfigManager.Instance.IsConfigLoaded() && elapsed < timeout)
    {
        yield return new WaitForSeconds(0.1f);
        elapsed += 0.1f;
    }
    
    if (GeneralConfigManager.Instance.IsConfigLoaded())
    {
        DebugLogger.LogInfo("GeneralConfigManager prêt, relance...", "LevelCard");
        LaunchLevel(levelData);
    }
    else
    {
        DebugLogger.LogError($"Timeout : GeneralConfigManager toujours pas prêt après {timeout}s", "LevelCard");
    }
}

    /// <summary>
    /// Animation de clic
    /// </summary>
    private System.Collections.IEnumerator ClickAnimation()
    {
        // The press shrinks to 95 % and returns, each half taking animationDuration / 2. With 0.2
        // that is 0.1 s down and 0.1 s up.
        Vector3 clickScale = originalScale * 0.95f;
        
        // Réduire brièvement
        yield return StartCoroutine(AnimateScale(clickScale, animationDuration * 0.5f));
        
        // Revenir à la normale
        yield return StartCoroutine(AnimateScale(originalScale, animationDuration * 0.5f));
    }

    /// <summary>
    /// Animation de mise à l'échelle
    /// </summary>
    private System.Collections.IEnumerator AnimateScale(Vector3 targetScale, float duration)
    {
        // Starts from the current scale, so an interrupted hover or press continues from where it
        // stopped.
        Vector3 startScale = transform.localScale;
        float elapsed = 0f;
        
        // A duration of 0 or less skips the loop and snaps straight to the target, so there is no
        // division by zero.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // On the last frame elapsed / duration can exceed 1, and SmoothStep clamps it to 1.
            float t = Mathf.SmoothStep(0f, 1f, elapsed / duration);
            transform.localScale = Vector3.Lerp(startScale, targetScale, t);
            yield return null;
        }
        
        transform.localScale = targetScale;
    }

    // === GESTION DES ÉVÉNEMENTS HOVER ===
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Locked cards do not react to hover.
        if (!isInteractable) return;
        
        // Animation de zoom au survol
        Vector3 hoverScaleVector = originalScale * hoverScale;
        StartCoroutine(AnimateScale(hoverScaleVector, animationDuration));
        
        // Effet visuel optionnel - plus de luminosité au survol
        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1f;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isInteractable) return;
        
        // Retour à l'échelle normale
        StartCoroutine(AnimateScale(originalScale, animationDuration));
        
        // Retour à l'opacité normale
        if (canvasGroup != null)
        {
            // Same alpha rule as SetCardEnabledState.
            canvasGroup.alpha = levelData.isEnabled ? 1f : 0.7f;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    // === MÉTHODES PUBLIQUES ===

    /// <summary>
    /// Retourne les données du niveau associé à cette carte
    /// </summary>
    public LevelData GetLevelData()
    {
        return levelData;
    }

    /// <summary>
    /// Met à jour l'état de verrouillage de la carte
    /// </summary>
    public void UpdateLockState(bool isUnlocked)
    {
        // Writes into the LevelData object given to Initialize, so every other holder of that
        // object sees the new state.
        if (levelData != null)
        {
            levelData.isEnabled = isUnlocked;
            // SetupCardInteraction updates the button and the overlay, and SetCardEnabledState
            // updates alpha and colour.
            SetupCardInteraction();
            SetCardEnabledState(isUnlocked);
        }
    }

    /// <summary>
    /// Rafraîchit l'affichage de la carte
    /// </summary>
    public void RefreshCard()
    {
        if (levelData != null)
        {
            SetupCardVisuals();
            SetupCardInteraction();
        }
    }

    /// <summary>
    /// Affiche un aperçu du niveau dans les logs
    /// </summary>
    public void ShowLevelPreview()
    {
        Debug.Log($"Preview du niveau : {levelData?.title}");
    }

    /// <summary>
    /// Nettoyage Unity - appelée automatiquement
    /// </summary>
    private void OnDestroy()
    {
        // Arrêter toutes les coroutines en cours
        StopAllCoroutines();
        
        // Libérer la miniature et sa texture
        if (thumbnailSprite != null)
        {
            // Destroying a Sprite does not free its texture, so the texture created by this card
            // is destroyed as well.
            Destroy(thumbnailSprite.texture);
            Destroy(thumbnailSprite);
        }
    }
}

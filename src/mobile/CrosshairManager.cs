using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class CrosshairManager : MonoBehaviour
{
    [Header("Configuration du Viseur")]
    public float crosshairSize = 50f;
    public float minSize = 20f;
    public float maxSize = 100f;
    
    [Header("Configuration États Visuels")]
    [Tooltip("Taille du viseur quand on survole une zone cible (multiplier de crosshairSize)")]
    public float onTargetSizeMultiplier = 1f;
    
    [Tooltip("Taille du viseur quand on ne survole pas de zone (multiplier de crosshairSize)")]
    public float offTargetSizeMultiplier = 0.5f;
    
    [Tooltip("Opacité du viseur sur une zone cible")]
    public float onTargetAlpha = 1f;
    
    [Tooltip("Opacité du viseur hors zone cible")]
    public float offTargetAlpha = 0.5f;
    
    [Header("Nouveau comportement")]
    [Tooltip("Si true, le viseur est toujours visible (deux états). Si false, ancien comportement (visible/invisible)")]
    public bool alwaysShowCrosshair = true;
    
    [Header("Transition")]
    public float transitionSpeed = 10f;
    public float sizeTransitionSpeed = 15f;
    public bool smoothTransition = true;
    
    [Header("Curseur Système")]
    public bool hideSystemCursorDuringGame = true;
    public bool showSystemCursorDuringFeedback = true;
    
    [Header("Debug")]
    public bool showDebugInfo = false;
    
    // Variables internes
    private GameObject crosshairInstance;
    private Image crosshairImage;
    private RectTransform crosshairRect;
    private Canvas parentCanvas;
    private Camera mainCamera;
    private CanvasGroup crosshairCanvasGroup;
    private Vector2 originalSize;
    private bool isOverTargetZone = false;
    private bool crosshairShouldBeVisible = false;
    private float targetAlpha = 0f;
    private float targetSizeMultiplier = 1f;
    private float currentSizeMultiplier = 1f;
    private bool feedbackPanelActive = false;
    
    // Gestion directe des inputs
    private Mouse mouse;
    private Touchscreen touchscreen;
    
    // Référence directe au GameManager
    [Header("References")]
    public GameManager gameManagerReference;
    private GameManager gameManager;    

    private void Start()
    {
        mainCamera = Camera.main;
        
        // ÉTAPE 1: Trouver le GameManager de manière plus robuste
        if (gameManagerReference != null)
        {
            gameManager = gameManagerReference;
        }
        else
        {
            gameManager = FindFirstObjectByType<GameManager>();
        }
        
        // ÉTAPE 2: Vérifications critiques
        if (mainCamera == null)
        {
            Debug.LogError("CrosshairManager: Aucune caméra principale trouvée !");
            return;
        }
        
        if (gameManager == null)
        {
            Debug.LogError("CrosshairManager: GameManager introuvable ! Assignez 'gameManagerReference' manuellement dans l'Inspector.");
            return; // Arrêter l'initialisation si pas de GameManager
        }
        
        Debug.Log("CrosshairManager: GameManager trouvé avec succès");
        
        // ÉTAPE 3: Initialiser les références d'input
        InitializeInputReferences();
        
        // ÉTAPE 4: Créer le viseur
        CreateCrosshair();
        
        // ÉTAPE 5: Configurer l'état initial selon le mode
        if (alwaysShowCrosshair)
        {
            // The current multiplier is set too, so the crosshair appears at its off-target size
            // without an initial size animation.
            targetAlpha = offTargetAlpha;
            targetSizeMultiplier = offTargetSizeMultiplier;
            currentSizeMultiplier = offTargetSizeMultiplier;
            crosshairShouldBeVisible = true;
            Debug.Log("CrosshairManager: Mode double état activé - viseur toujours visible");
        }
        else
        {
            // In conditional mode the crosshair starts fully transparent until an input enters a
            // target zone.
            targetAlpha = 0f;
            targetSizeMultiplier = onTargetSizeMultiplier;
            currentSizeMultiplier = onTargetSizeMultiplier;
            crosshairShouldBeVisible = false;
            Debug.Log("CrosshairManager: Mode ancien - viseur conditionnel");
        }
        
        // ÉTAPE 6: Gestion du curseur système
        if (hideSystemCursorDuringGame)
        {
            Cursor.visible = false;
            Debug.Log("CrosshairManager: Curseur système masqué");
        }
    }

    private void InitializeInputReferences()
    {
        // Devices are captured once at startup, so a mouse or touchscreen connected later is not
        // used.
        mouse = Mouse.current;
        touchscreen = Touchscreen.current;
        
        if (showDebugInfo)
        {
            Debug.Log($"CrosshairManager: Mouse détectée: {mouse != null}");
            Debug.Log($"CrosshairManager: Touchscreen détecté: {touchscreen != null}");
        }
    }

    private void Update()
    {
        // This is null when Start stopped early (no camera, no GameManager, no Canvas), so every
        // per-frame step is skipped.
        if (crosshairInstance == null) return;
        
        // Vérifier si le panel de feedback est actif
        UpdateFeedbackPanelState();
        
        // Mettre à jour la position du viseur selon l'inputs actuel
        UpdateCrosshairPosition();
        
        // Détecter si le viseur survole une zone cible
        DetectTargetZoneHover();
        
        // Ajuster la visibilité et la taille du viseur selon le mode configuré
        UpdateCrosshairVisibility();
        UpdateCrosshairSize(); // Transition de taille
    }

    // Récupérer la position actuelle de l'input
    private Vector2 GetCurrentInputPosition()
    {
        // A mouse always takes priority when one exists, even during a touch. Touch is read only
        // while the primary touch is pressed. Otherwise the screen centre is used.
        if (mouse != null)
        {
            return mouse.position.ReadValue();
        }
        else if (touchscreen != null && touchscreen.primaryTouch.press.isPressed)
        {
            return touchscreen.primaryTouch.position.ReadValue();
        }
        
        // Fallback : position centrale de l'écran
        return new Vector2(Screen.width / 2f, Screen.height / 2f);
    }

    private void CreateCrosshair()
    {
        // Trouver un Canvas parent approprié
        parentCanvas = FindFirstObjectByType<Canvas>();
        if (parentCanvas == null)
        {
            Debug.LogError("CrosshairManager: Aucun Canvas trouvé !");
            return;
        }
        
        // Créer l'objet viseur
        crosshairInstance = new GameObject("Crosshair");
        crosshairInstance.transform.SetParent(parentCanvas.transform, false);
        
        // Ajouter CanvasGroup pour contrôler l'opacité
        crosshairCanvasGroup = crosshairInstance.AddComponent<CanvasGroup>();
        
        // Configuration selon le mode
        crosshairCanvasGroup.alpha = alwaysShowCrosshair ? offTargetAlpha : 0f;
        // Together with raycastTarget below, this lets clicks and touches pass through the
        // crosshair to the UI underneath.
        crosshairCanvasGroup.blocksRaycasts = false;
        
        // Ajouter l'Image component
        crosshairImage = crosshairInstance.AddComponent<Image>();
        crosshairImage.raycastTarget = false; // IMPORTANT: Ne pas bloquer les interactions
        crosshairImage.preserveAspect = true;
        
        // Créer un sprite transparent par défaut
        crosshairImage.color = Color.clear;
        crosshairImage.sprite = null;
        
        // Configurer la taille
        crosshairRect = crosshairInstance.GetComponent<RectTransform>();
        crosshairRect.sizeDelta = new Vector2(crosshairSize, crosshairSize);
        
        // Configurer l'ancrage
        crosshairRect.anchorMin = Vector2.zero;
        crosshairRect.anchorMax = Vector2.zero;
        crosshairRect.pivot = new Vector2(0.5f, 0.5f);
        
        // Sauvegarder la taille originale pour le scaling
        originalSize = crosshairRect.sizeDelta;
        
        // Mettre au premier plan
        crosshairInstance.transform.SetAsLastSibling();
        
        Debug.Log($"CrosshairManager: Viseur créé (état initial selon mode)");
    }

    // Gérer l'état du panel de feedback
    private void UpdateFeedbackPanelState()
    {
        if (gameManager == null) return;
        
        bool currentFeedbackState = gameManager.IsFeedbackPanelActive();
        
        // The callbacks fire once per change, not every frame. The cached state starts as false,
        // so a panel already open on the first frame still triggers the shown callback.
        if (currentFeedbackState != feedbackPanelActive)
        {
            feedbackPanelActive = currentFeedbackState;
            
            if (feedbackPanelActive)
            {
                OnFeedbackPanelShown();
            }
            else
            {
                OnFeedbackPanelHidden();
            }
        }
    }

    // Quand le panel de feedback s'affiche
    private void OnFeedbackPanelShown()
    {
        // Afficher le curseur système pendant le feedback
        if (showSystemCursorDuringFeedback)
        {
            Cursor.visible = true;
            Debug.Log("CrosshairManager: Curseur système activé (feedback)");
        }
        
        // Masquer le viseur custom pendant le feedback
        if (crosshairImage != null)
        {
            // This deactivates only the crosshair object. Update keeps running on this component,
            // and UpdateCrosshairVisibility also forces alpha to 0.
            crosshairImage.gameObject.SetActive(false);
        }
    }

    // Quand le panel de feedback se ferme
    private void OnFeedbackPanelHidden()
    {
        // Masquer à nouveau le curseur système selon la configuration
        if (hideSystemCursorDuringGame)
        {
            Cursor.visible = false;
            Debug.Log("CrosshairManager: Curseur système masqué (jeu)");
        }
        
        // Réactiver le viseur custom
        if (crosshairImage != null)
        {
            crosshairImage.gameObject.SetActive(true);
        }
    }

    // Détection via position d'input directe
    private void DetectTargetZoneHover()
    {
        Vector2 inputPosition = GetCurrentInputPosition();
        bool wasOverTargetZone = isOverTargetZone;
        
        // Détecter si l'input position survole une zone cible via GameManager
        isOverTargetZone = false;
        
        if (gameManager != null)
        {
            isOverTargetZone = gameManager.IsPointOverTargetZone(inputPosition);
        }
        else
        {
            // Debug si pas de GameManager
            if (showDebugInfo)
            {
                Debug.LogError("CrosshairManager: GameManager reference manquante !");
            }
        }
        
        // Mettre à jour l'état si changement
        if (isOverTargetZone != wasOverTargetZone)
        {
            OnTargetZoneHoverChanged(isOverTargetZone);
        }
        
        // Debug
        if (showDebugInfo)
        {
            Debug.Log($"Crosshair - Position: {inputPosition}, Over Zone: {isOverTargetZone}");
        }
    }

    // Gestion des changements d'état du survol (mode double état)
    private void OnTargetZoneHoverChanged(bool overTargetZone)
    {
        if (alwaysShowCrosshair)
        {
            // Mode double état : sur target/hors target
            crosshairShouldBeVisible = true;
            
            if (overTargetZone)
            {
                targetAlpha = onTargetAlpha;
                targetSizeMultiplier = onTargetSizeMultiplier;
            }
            else
            {
                targetAlpha = offTargetAlpha;
                targetSizeMultiplier = offTargetSizeMultiplier;
            }
        }
        else
        {
            // Mode conditionnel (affiché/masqué)
            crosshairShouldBeVisible = overTargetZone;
            targetAlpha = crosshairShouldBeVisible ? onTargetAlpha : 0f;
            targetSizeMultiplier = onTargetSizeMultiplier;
        }
        
        // Gérer le curseur système (seulement si pas de feedback panel)
        if (!feedbackPanelActive)
        {
            if (overTargetZone)
            {
                if (hideSystemCursorDuringGame)
                {
                    Cursor.visible = false;
                }
            }
            else
            {
                // Leaving a zone restores the system cursor only when neither hiding nor
                // always-show mode is enabled.
                if (!hideSystemCursorDuringGame && !alwaysShowCrosshair)
                {
                    Cursor.visible = true;
                }
            }
        }
        
        if (showDebugInfo)
        {
            Debug.Log($"Mode: {(alwaysShowCrosshair ? "Double état" : "Ancien")}, Zone: {overTargetZone}, Alpha: {targetAlpha}, Taille: {targetSizeMultiplier}");
        }
    }

    // Mise à jour progressive de l'opacité du viseur
    private void UpdateCrosshairVisibility()
    {
        // Without a GameManager, alpha is never updated.
        if (crosshairCanvasGroup == null || gameManager == null) return;
        
        // Masquer complètement si panel de feedback actif
        if (feedbackPanelActive)
        {
            crosshairCanvasGroup.alpha = 0f;
            return;
        }
        
        // Transition progressive de l'opacité
        if (smoothTransition)
        {
            // MoveTowards changes alpha linearly. At speed 10, going from 0 to 1 takes 0.1 s.
            float newAlpha = Mathf.MoveTowards(crosshairCanvasGroup.alpha, targetAlpha, transitionSpeed * Time.deltaTime);
            crosshairCanvasGroup.alpha = newAlpha;
        }
        else
        {
            // Transition directe
            crosshairCanvasGroup.alpha = targetAlpha;
        }
    }

    // Mise à jour progressive de la taille du viseur
    private void UpdateCrosshairSize()
    {
        // The zero guard keeps the size unchanged until a base size has been recorded.
        if (crosshairRect == null || originalSize == Vector2.zero) return;
        
        // Masquer la transition de taille si panel de feedback actif
        if (feedbackPanelActive)
        {
            // While the panel is open, the multiplier is frozen and resumes from the same value
            // afterwards.
            return;
        }
        
        // Transition progressive du multiplicateur de taille
        if (smoothTransition)
        {
            // At speed 15, going from 0.5 to 1 takes about 0.033 s.
            currentSizeMultiplier = Mathf.MoveTowards(currentSizeMultiplier, targetSizeMultiplier, sizeTransitionSpeed * Time.deltaTime);
        }
        else
        {
            currentSizeMultiplier = targetSizeMultiplier;
        }
        
        // Appliquer la nouvelle taille
        Vector2 newSize = originalSize * currentSizeMultiplier;
        crosshairRect.sizeDelta = newSize;
        
        // Debug visuel de la transition
        if (showDebugInfo && Mathf.Abs(currentSizeMultiplier - targetSizeMultiplier) > 0.01f)
        {
            Debug.Log($"Transition taille: {currentSizeMultiplier:F2} -> {targetSizeMultiplier:F2}");
        }
    }

    // Position basée sur l'input actuel
    private void UpdateCrosshairPosition()
    {
        // Utiliser l'input actuel (mouse ou touch)
        Vector2 inputPosition = GetCurrentInputPosition();
        
        // Convertir la position en coordonnées Canvas
        Vector2 localPoint;
        
        // Anchors sit at the canvas bottom-left, so anchoredPosition is an offset from that
        // corner. In Overlay mode, a mouse at (1920,1080) with scaleFactor 2 gives (960,540).
        if (parentCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // Canvas Overlay : pixels écran convertis en unités du Canvas
            localPoint = inputPosition / parentCanvas.scaleFactor;
        }
        else
        {
            // Canvas Camera/World : conversion via le système de coordonnées Canvas
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentCanvas.GetComponent<RectTransform>(),
                inputPosition,
                parentCanvas.worldCamera,
                out localPoint
            );
            // For example, a 1920x1080 canvas with a centred pivot has rect.min of (-960,-540), so
            // a local point of (0,0) becomes (960,540).
            localPoint -= parentCanvas.GetComponent<RectTransform>().rect.min; // Point relatif au pivot → relatif à l'ancre en bas à gauche
        }
        
        // Appliquer la position au viseur
        crosshairRect.anchoredPosition = localPoint;
    }

    // Charger un sprite de viseur depuis une URL
    public void LoadCrosshairFromURL(string url)
    {
        if (crosshairImage == null)
        {
            Debug.LogError("CrosshairManager: Image du viseur non initialisée !");
            return;
        }
        
        StartCoroutine(DownloadCrosshairSprite(url));
    }
    
    private System.Collections.IEnumerator DownloadCrosshairSprite(string url)
    {
        Debug.Log($"[CrosshairManager] 📥 Téléchargement du viseur depuis {url}");
        Debug.Log($"[CrosshairManager] Platform: {Application.platform}");
        
        // Utiliser MacImageLoader pour charger la texture
        bool success = false;
        Texture2D texture = null;
        string error = null;
        
        // If neither callback runs, success stays false and the fallback crosshair is used.
        yield return MacImageLoader.LoadTexture(url, 
            onSuccess: (loadedTexture) => {
                success = true;
                texture = loadedTexture;
            },
            onError: (errorMsg) => {
                success = false;
                error = errorMsg;
            }
        );
        
        // Libérer le sprite précédent et sa texture avant de les remplacer
        if (crosshairImage.sprite != null)
        {
            Destroy(crosshairImage.sprite.texture);
            Destroy(crosshairImage.sprite);
        }
        
        if (success && texture != null)
        {
            Debug.Log($"[CrosshairManager] ✅ Texture reçue: {texture.width}x{texture.height}");
            
            try
            {
                // Créer le sprite
                Sprite sprite = Sprite.Create(
                    texture,
                    new Rect(0, 0, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f),
                    100f
                );
                
                // Appliquer le sprite
                crosshairImage.sprite = sprite;
                crosshairImage.color = Color.white;
                
                // Redimensionner le viseur selon les proportions de l'image
                float aspectRatio = (float)texture.width / texture.height;
                originalSize = new Vector2(crosshairSize * aspectRatio, crosshairSize);
                UpdateCrosshairSizeWithAspect();
                
                Debug.Log($"[CrosshairManager] ✅ Sprite appliqué et rendu visible");
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[CrosshairManager] ❌ Erreur création sprite: {e.Message}");
                CreateFallbackCrosshair();
            }
        }
        else
        {
            Debug.LogError($"[CrosshairManager] ❌ Échec téléchargement: {error}");
            Debug.LogError($"[CrosshairManager] URL: {url}");
            CreateFallbackCrosshair();
        }
    }
    
    // Ajuster la taille en tenant compte du ratio d'aspect
    private void UpdateCrosshairSizeWithAspect()
    {
        if (crosshairRect != null && originalSize != Vector2.zero)
        {
            // Calculer le facteur d'échelle pour garder les proportions
            float scaleFactor = crosshairSize / originalSize.y; // Taille voulue / hauteur de la taille de base
            // When called from SetCrosshairSize, this rescales the base size to the new height and
            // keeps the image's aspect ratio. For example, a base of (100,50) with crosshairSize
            // changed to 80 gives a factor of 1.6 and a base of (160,80). Right after a download
            // the height already equals crosshairSize, so the factor is 1.
            originalSize *= scaleFactor; // La taille de base suit crosshairSize (reprise à chaque frame)
            Vector2 newSize = originalSize * currentSizeMultiplier;
            crosshairRect.sizeDelta = newSize;
            
            Debug.Log($"Crosshair redimensionné: {newSize} (échelle: {scaleFactor:F2}, multiplier: {currentSizeMultiplier:F2})");
        }
    }
    
    // Créer un viseur de fallback si l'image ne charge pas
    private void CreateFallbackCrosshair()
    {
        // The fallback is a 64x64 texture indexed row by row from the bottom (y * 64 + x). Both
        // bars are 5 pixels wide (30 to 34). The 9x9 red square (28 to 36) is written last, so it
        // wins at the centre.
        Texture2D fallbackTexture = new Texture2D(64, 64);
        Color[] pixels = new Color[64 * 64];
        
        // Remplir de pixels transparents
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = Color.clear;
        }
        
        // Dessiner une croix au centre
        for (int x = 0; x < 64; x++)
        {
            for (int y = 0; y < 64; y++)
            {
                // Ligne horizontale
                if (y >= 30 && y <= 34)
                {
                    pixels[y * 64 + x] = new Color(1f, 1f, 1f, 0.8f);
                }
                
                // Ligne verticale
                if (x >= 30 && x <= 34)
                {
                    pixels[y * 64 + x] = new Color(1f, 1f, 1f, 0.8f);
                }
                
                // Centre rouge
                if (x >= 28 && x <= 36 && y >= 28 && y <= 36)
                {
                    pixels[y * 64 + x] = new Color(1f, 0f, 0f, 0.9f);
                }
            }
        }
        
        fallbackTexture.SetPixels(pixels);
        fallbackTexture.Apply();
        
        Sprite fallbackSprite = Sprite.Create(
            fallbackTexture,
            new Rect(0, 0, 64, 64),
            new Vector2(0.5f, 0.5f),
            100f
        );
        
        // The fallback leaves originalSize unchanged, so it keeps the previous base size and
        // aspect.
        crosshairImage.sprite = fallbackSprite;
        crosshairImage.color = Color.white;
        
        Debug.Log("CrosshairManager: Viseur de fallback créé");
    }
    
    // Méthodes publiques pour modifier l'apparence
    public void SetCrosshairSize(float newSize)
    {
        // newSize is limited to [minSize, maxSize].
        crosshairSize = Mathf.Clamp(newSize, minSize, maxSize);
        UpdateCrosshairSizeWithAspect();
    }
    
    public void SetCrosshairColor(Color color)
    {
        if (crosshairImage != null)
        {
            crosshairImage.color = color;
        }
    }
    
    public void SetSmoothTransition(bool smooth)
    {
        smoothTransition = smooth;
    }
    
    public void SetTransitionSpeed(float speed)
    {
        transitionSpeed = speed;
    }
    
    public void SetSizeTransitionSpeed(float speed)
    {
        sizeTransitionSpeed = speed;
    }
    
    // Configuration en temps réel des multiplieurs
    public void SetSizeMultipliers(float onTarget, float offTarget)
    {
        // The new target applies at once instead of waiting for the next hover change.
        onTargetSizeMultiplier = onTarget;
        offTargetSizeMultiplier = offTarget;
        
        // Appliquer immédiatement si on est actuellement sur une zone
        if (isOverTargetZone)
        {
            targetSizeMultiplier = onTargetSizeMultiplier;
        }
        else
        {
            targetSizeMultiplier = offTargetSizeMultiplier;
        }
        
        Debug.Log($"Multiplieurs de taille mis à jour: Sur zone={onTarget}, Hors zone={offTarget}");
    }
    
    public void SetAlphaValues(float onTarget, float offTarget)
    {
        onTargetAlpha = onTarget;
        offTargetAlpha = offTarget;
        
        // Appliquer immédiatement si mode double état
        if (alwaysShowCrosshair)
        {
            if (isOverTargetZone)
            {
                targetAlpha = onTargetAlpha;
            }
            else
            {
                targetAlpha = offTargetAlpha;
            }
        }
        
        Debug.Log($"Valeurs alpha mises à jour: Sur zone={onTarget}, Hors zone={offTarget}");
    }
    
    public void SetAlwaysShowCrosshair(bool alwaysShow)
    {
        bool wasAlwaysShow = alwaysShowCrosshair;
        alwaysShowCrosshair = alwaysShow;
        
        if (wasAlwaysShow != alwaysShow)
        {
            // Réinitialiser l'état selon le nouveau mode
            OnTargetZoneHoverChanged(isOverTargetZone);
            
            Debug.Log("Mode viseur changé: " + (alwaysShow ? "Double état (toujours visible)" : "Conditionnel (visible/invisible)"));
        }
    }
    
    // Méthode pour forcer la visibilité du viseur
    public void ForceVisibility(bool visible)
    {
        crosshairShouldBeVisible = visible;
        // This lasts only until the next hover change, which recomputes targetAlpha.
        targetAlpha = visible ? onTargetAlpha : 0f;
        
        if (showDebugInfo)
        {
            Debug.Log("Viseur forcé: " + (visible ? "VISIBLE" : "MASQUÉ"));
        }
    }
    
    // Méthodes utilitaires pour debug
    public bool IsVisible()
    {
        return crosshairCanvasGroup != null && crosshairCanvasGroup.alpha > 0f;
    }
    
    public bool IsOverTargetZone()
    {
        return isOverTargetZone;
    }
    
    // Méthode pour forcer l'état du curseur système
    public void SetSystemCursorVisible(bool visible)
    {
        Cursor.visible = visible;
        Debug.Log($"CrosshairManager: Curseur système forcé à {(visible ? "visible" : "masqué")}");
    }
    
    // Méthode pour debug de l'état du curseur
    public void DebugCursorState()
    {
        Debug.Log($"=== DEBUG CURSEUR ===");
        Debug.Log($"Mode: {(alwaysShowCrosshair ? "Double état" : "Conditionnel")}");
        Debug.Log($"Curseur système visible: {Cursor.visible}");
        Debug.Log($"Feedback panel actif: {feedbackPanelActive}");
        Debug.Log($"Viseur actif: {(crosshairImage != null ? crosshairImage.gameObject.activeInHierarchy : false)}");
        Debug.Log($"Viseur alpha: {(crosshairCanvasGroup != null ? crosshairCanvasGroup.alpha : -1f)} (cible: {targetAlpha})");
        Debug.Log($"Viseur taille multiplier: {currentSizeMultiplier:F2} (cible: {targetSizeMultiplier:F2})");
        Debug.Log($"Sur zone cible: {isOverTargetZone}");
        Debug.Log($"Multipliers: Sur zone={onTargetSizeMultiplier}, Hors zone={offTargetSizeMultiplier}");
        Debug.Log($"Alpha: Sur zone={onTargetAlpha}, Hors zone={offTargetAlpha}");
        Debug.Log($"====================");
    }
    
    // Restaurer le curseur à la destruction pour éviter les problèmes
    private void OnDestroy()
    {
        // The system cursor is always shown again when this component is destroyed.
        Cursor.visible = true;
    }
    
    // Restaurer le curseur quand l'application perd le focus, le masquer à nouveau au retour en jeu
    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus always shows the cursor. On return it is hidden again only if the crosshair
        // exists, hiding is enabled and no feedback panel is open.
        if (!hasFocus)
        {
            Cursor.visible = true;
        }
        else if (crosshairInstance != null && hideSystemCursorDuringGame && !feedbackPanelActive)
        {
            Cursor.visible = false;
        }
    }
    
    // Appliquer la configuration dynamique
    public void ApplyCrosshairConfig(CrosshairConfig config)
    {
        if (config == null)
        {
            Debug.LogWarning("Configuration crosshair nulle, utilisation des valeurs par défaut");
            return;
        }
        
        Debug.Log("=== APPLICATION CONFIG CROSSHAIR ===");
        
        // Configuration des tailles de base - TOUJOURS disponibles
        minSize = config.minSize;
        maxSize = config.maxSize;
        // minSize and maxSize are assigned first so defaultSize is clamped against the new bounds.
        SetCrosshairSize(config.defaultSize);
        
        // Configuration du mode - utiliser la vraie propriété avec fallback sécurisé
        System.Type configType = config.GetType();
        
        // Reflection only sees public instance fields with this exact name and exact type. A
        // property, or an int where a float is expected, falls back to the default.
        bool alwaysShow = GetFieldValue<bool>(config, configType, "alwaysShowCrosshair", true);
        SetAlwaysShowCrosshair(alwaysShow);
        
        // Configuration des multiplieurs
        float onTargetSize = GetFieldValue<float>(config, configType, "onTargetSizeMultiplier", 1f);
        float offTargetSize = GetFieldValue<float>(config, configType, "offTargetSizeMultiplier", 0.5f);
        SetSizeMultipliers(onTargetSize, offTargetSize);
        
        // Configuration des alphas
        float onTargetAlpha = GetFieldValue<float>(config, configType, "onTargetAlpha", 1f);
        float offTargetAlpha = GetFieldValue<float>(config, configType, "offTargetAlpha", 0.6f);
        SetAlphaValues(onTargetAlpha, offTargetAlpha);
        
        // Configuration des transitions
        float alphaSpeed = GetFieldValue<float>(config, configType, "alphaTransitionSpeed", 10f);
        float sizeSpeed = GetFieldValue<float>(config, configType, "sizeTransitionSpeed", 15f);
        SetTransitionSpeed(alphaSpeed);
        SetSizeTransitionSpeed(sizeSpeed);
        
        bool smooth = GetFieldValue<bool>(config, configType, "smoothTransitions", true);
        SetSmoothTransition(smooth);
        
        Debug.Log($"Configuration appliquée avec succès :");
        Debug.Log($"  Mode: {(alwaysShowCrosshair ? "Double état" : "Classique")}");
        Debug.Log($"  Taille: {crosshairSize}px (min: {minSize}, max: {maxSize})");
        Debug.Log($"  Multipliers: Sur zone x{onTargetSizeMultiplier:F1}, Hors zone x{offTargetSizeMultiplier:F1}");
        Debug.Log($"  Alpha: Sur zone {this.onTargetAlpha:F1}, Hors zone {this.offTargetAlpha:F1}");
        Debug.Log($"  Vitesses: Taille {sizeTransitionSpeed}, Alpha {transitionSpeed}");
        Debug.Log($"=== FIN APPLICATION CONFIG ===");
    }

    // Lecture d'un champ par réflexion, valeur par défaut s'il manque ou est illisible
    private T GetFieldValue<T>(object obj, System.Type objType, string fieldName, T defaultValue)
    {
        try
        {
            // GetField(string) searches public members only. Any lookup or cast failure returns
            // defaultValue.
            System.Reflection.FieldInfo field = objType.GetField(fieldName);
            if (field != null && field.FieldType == typeof(T))
            {
                T value = (T)field.GetValue(obj);
                Debug.Log($"Propriété {fieldName} trouvée: {value}");
                return value;
            }
            else
            {
                Debug.Log($"Propriété {fieldName} non trouvée, utilisation valeur par défaut: {defaultValue}");
                return defaultValue;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning($"Erreur lecture propriété {fieldName}: {e.Message}. Utilisation valeur par défaut: {defaultValue}");
            return defaultValue;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.InputSystem;

/// <summary>
/// Creates a UI Image under the first Canvas found and moves it each frame to the pointer plus
/// offsetFromCursor. It fades the image according to the visibility rules and can clamp its
/// position to movementBounds, which are in screen pixels with the origin at the bottom-left.
/// </summary>
public class GunSpriteManager : MonoBehaviour
{
    [Header("Configuration du Pistolet")]
    public Vector2 offsetFromCursor = new Vector2(-50f, -30f);
    public float gunSize = 100f;
    public bool flipGunHorizontally = false;
    public float rotationSpeed = 10f;
    
    [Header("Rotation")]
    public bool enableRotation = false;
    public float rotationOffset = 0f;
    
    [Header("Visibilité")]
    public bool alwaysVisible = true;
    public float fadeSpeed = 5f;
    public bool hideDuringFeedback = true;
    
    [Header("Contraintes de Mouvement")]
    public bool enableBoundaryConstraints = false;
    public bool showBoundaryVisualization = false;
    public Color boundaryColor = Color.yellow;
    
    [Header("Debug")]
    public bool showDebugInfo = false;
    
    private GameObject gunInstance;
    private Image gunImage;
    private RectTransform gunRect;
    private Canvas parentCanvas;
    private Camera mainCamera;
    private CanvasGroup gunCanvasGroup;
    private float targetAlpha = 1f;
    private Rect movementBounds;
    private GunBoundaryConfig boundaryConfig;
    
    // Nouveau système d'input compatible avec les deux
    private Mouse mouse;
    private Touchscreen touchscreen;
    
    private GameManager gameManager;
    
    void Start()
    {
        mainCamera = Camera.main;
        gameManager = FindFirstObjectByType<GameManager>();
        
        // Returning here leaves gunInstance null, so Update does nothing for the life of this
        // component.
        if (mainCamera == null)
        {
            Debug.LogError("GunSpriteManager: Aucune caméra principale trouvée !");
            return;
        }
        
        // Si pas de GameManager trouvé, forcer le mode alwaysVisible
        if (gameManager == null && !alwaysVisible)
        {
            // Zone-based visibility needs the GameManager; without it, the zone check returns
            // early and the alpha would never change.
            Debug.LogWarning("GunSpriteManager: GameManager introuvable ! Mode 'alwaysVisible' activé.");
            alwaysVisible = true;
        }
        
        // Devices are read only here, so a mouse or touchscreen connected later is not picked up.
        InitializeInputReferences();
        CreateGunSprite();
    }
    
    void InitializeInputReferences()
    {
        mouse = Mouse.current;
        touchscreen = Touchscreen.current;
        
        if (showDebugInfo)
        {
            Debug.Log($"GunSpriteManager: Mouse détectée: {mouse != null}");
            Debug.Log($"GunSpriteManager: Touchscreen détecté: {touchscreen != null}");
        }
    }
    
    void Update()
    {
        if (gunInstance == null) return;

        // Position and target alpha are computed before the fade step, so the alpha moves toward
        // this frame's target.
        UpdateGunPosition();
        UpdateGunVisibility();
        UpdateGunAlpha();

        if (enableRotation)
        {
            UpdateGunRotation();
        }
    }

    // Méthode pour récupérer la position actuelle de l'input
Vector2 GetCurrentInputPosition()
    {
        // Priorité à la souris sur desktop
        if (mouse != null)
        {
            // Any present Mouse device wins, even when it has not moved. Touch is read only when
            // no Mouse exists and the primary touch is pressed.
            return mouse.position.ReadValue();
        }
        // En mobile, toucher l'écran
        else if (touchscreen != null && touchscreen.primaryTouch.press.isPressed)
        {
            return touchscreen.primaryTouch.position.ReadValue();
        }
        // Fallback : centre de l'écran
        else
        {
            // With no mouse and no press, the gun goes to the screen centre plus the offset.
            return new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
    }
    
    void CreateGunSprite()
    {
        // Trouver le Canvas parent
        parentCanvas = FindFirstObjectByType<Canvas>();
        if (parentCanvas == null)
        {
            Debug.LogError("GunSpriteManager: Aucun Canvas trouvé !");
            return;
        }
        
        // Créer l'objet pistolet
        gunInstance = new GameObject("GunSprite");
        // Passing false keeps the new object in the canvas's local space instead of preserving a
        // world position.
        gunInstance.transform.SetParent(parentCanvas.transform, false);
        
        // Ajouter CanvasGroup pour le fade
        gunCanvasGroup = gunInstance.AddComponent<CanvasGroup>();
        gunCanvasGroup.alpha = 1f;
        // Together with raycastTarget off, this keeps the gun from intercepting clicks on the UI
        // under it.
        gunCanvasGroup.blocksRaycasts = false;
        targetAlpha = 1f;
        
        // Ajouter les composants UI
        gunImage = gunInstance.AddComponent<Image>();
        gunImage.raycastTarget = false; // Important pour ne pas bloquer les clics
        
        // Configurer le RectTransform
        gunRect = gunInstance.GetComponent<RectTransform>();
        gunRect.sizeDelta = new Vector2(gunSize, gunSize);
        // Anchors at the bottom-left make anchoredPosition an offset from the canvas's bottom-left
        // corner, the same origin as screen pixels.
        gunRect.anchorMin = Vector2.zero; // Ancrage en bas à gauche
        gunRect.anchorMax = Vector2.zero; // Ancrage en bas à gauche
        gunRect.pivot = new Vector2(0.5f, 0.5f); // Centre du sprite au centre du pivot
        
        // S'assurer que le pistolet est derrière les boutons qui doivent être cliquables
        gunInstance.transform.SetSiblingIndex(0);
        
        // Couleur par défaut
        gunImage.color = Color.white;
        
        // Retournement horizontal si nécessaire
        if (flipGunHorizontally)
        {
            gunRect.localScale = new Vector3(-1, 1, 1);
        }
        
        Debug.Log("GunSpriteManager: Sprite de pistolet créé avec succès");
    }

    void UpdateGunPosition()
    {
        // Le pistolet suit la souris, mais ne peut pas traverser les marges
        
        // 1. Récupérer la position réelle de la souris (target absolue)
        Vector2 mouseTarget = GetCurrentInputPosition();
        
        // 2. Appliquer l'offset (position souhaitée)
        Vector2 rawDesiredPosition = mouseTarget + offsetFromCursor;
        
        // 3. Appliquer les contraintes si elles sont activées
        Vector2 constrainedPosition = rawDesiredPosition;
        // Clamping is done in screen pixels, after the offset and before canvas conversion, so
        // movementBounds must also be in screen pixels.
        if (enableBoundaryConstraints)
        {
            constrainedPosition = ApplyBoundaryConstraints(rawDesiredPosition);
        }
        
        // 4. Convertir en position Canvas
        Vector2 finalPosition;
        if (parentCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // Example: with a scaleFactor of 2, a screen point of (800,600) becomes (400,300) in
            // canvas units. This only matches because the anchors are at the bottom-left.
            finalPosition = constrainedPosition / parentCanvas.scaleFactor; // Pixels écran → unités du Canvas
        }
        else
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentCanvas.GetComponent<RectTransform>(),
                constrainedPosition,
                parentCanvas.worldCamera,
                out finalPosition);
            // Example: for a 1920x1080 canvas with a centred pivot, rect.min is (-960,-540), so a
            // local point of (0,0) becomes an anchored position of (960,540).
            finalPosition -= parentCanvas.GetComponent<RectTransform>().rect.min; // Point relatif au pivot → relatif à l'ancre en bas à gauche
        }
        
        // 5. Assigner directement la position (pas de smoothing)
        gunRect.anchoredPosition = finalPosition;
        
        if (showDebugInfo)
        {
            Debug.Log($"Gun - Input: {mouseTarget}, Offset: {offsetFromCursor}, Final: {finalPosition}");
        }
    }
    
    /// <summary>
    /// Applique les contraintes de mouvement à une position donnée
    /// </summary>
    Vector2 ApplyBoundaryConstraints(Vector2 position)
{
    if (showDebugInfo)
    {
        Debug.Log($"[CONSTRAINT] Position d'entrée: {position}");
        Debug.Log($"[CONSTRAINT] Bounds: {movementBounds}");
    }
    
    // Contrainte X - HORIZONTAL
    if (position.x < movementBounds.xMin)
    {
        position.x = movementBounds.xMin;
        if (showDebugInfo)
            Debug.Log($"[CONSTRAINT] X limité à xMin: {movementBounds.xMin}");
    }
    else if (position.x > movementBounds.xMax)
    {
        position.x = movementBounds.xMax;
        if (showDebugInfo)
            Debug.Log($"[CONSTRAINT] X limité à xMax: {movementBounds.xMax}");
    }
    
    // Contrainte Y - VERTICAL
    if (position.y < movementBounds.yMin)
    {
        position.y = movementBounds.yMin;
        if (showDebugInfo)
            Debug.Log($"[CONSTRAINT] Y limité à yMin: {movementBounds.yMin}");
    }
    else if (position.y > movementBounds.yMax)
    {
        position.y = movementBounds.yMax;
        if (showDebugInfo)
            Debug.Log($"[CONSTRAINT] Y limité à yMax: {movementBounds.yMax}");
    }
    
    if (showDebugInfo)
    {
        Debug.Log($"[CONSTRAINT] Position de sortie: {position}");
    }
    
    return position;
}
    
    void UpdateGunRotation()
    {
        // Calculer l'angle vers le curseur
        Vector2 cursorScreenPos = GetCurrentInputPosition();
        // The world position is used here as if it were screen pixels, which holds for a Screen
        // Space Overlay canvas. The angle is measured from the gun pivot, including the offset, to
        // the pointer.
        Vector2 gunPos = gunRect.position;
        Vector2 direction = cursorScreenPos - gunPos;
        
        // Angle en degrés
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + rotationOffset;
        
        if (rotationSpeed > 0)
        {
            // Rotation fluide
            float currentAngle = gunRect.eulerAngles.z;
            // rotationSpeed * deltaTime is the lerp fraction. Example: 10 at 60 fps gives about
            // 0.17 per frame, and any value of 1 or more snaps straight to the target. LerpAngle
            // takes the short way across 0/360.
            float smoothAngle = Mathf.LerpAngle(currentAngle, angle, rotationSpeed * Time.deltaTime);
            gunRect.rotation = Quaternion.Euler(0, 0, smoothAngle);
        }
        else
        {
            // Rotation immédiate
            gunRect.rotation = Quaternion.Euler(0, 0, angle);
        }
    }
    
    void UpdateGunVisibility()
    {
        // Masquer pendant le feedback si activé
        if (hideDuringFeedback && gameManager != null && gameManager.IsFeedbackPanelActive())
        {
            targetAlpha = 0f;
            if (showDebugInfo)
            {
                Debug.Log("Gun masqué - Feedback panel actif");
            }
            return;
        }
        
        // Si alwaysVisible est true, forcer la visibilité totale
        if (alwaysVisible)
        {
            targetAlpha = 1f;
            if (showDebugInfo)
            {
                Debug.Log("Gun visible - Mode alwaysVisible activé");
            }
            return;
        }
        
        // Logique de visibilité basée sur les zones de réponse
        UpdateGunVisibilityBasedOnZones();
    }
    
    void UpdateGunVisibilityBasedOnZones()
    {
        if (gameManager == null)
        {
            // targetAlpha is left unchanged, so the gun keeps fading toward its last target.
            return; // Garder la visibilité actuelle si pas de GameManager
        }
        
        // Vérifier si la position actuelle de l'input est sur une zone de réponse
        Vector2 currentInputPos = GetCurrentInputPosition();
        bool isOverTarget = gameManager.IsPointOverTargetZone(currentInputPos);
        
        // Afficher le pistolet seulement si on est sur une zone de réponse
        targetAlpha = isOverTarget ? 1f : 0f;
    }
    
    void UpdateGunAlpha()
    {
        if (gunCanvasGroup == null) return;
        
        // Transition fluide vers l'alpha cible
        float newAlpha = Mathf.MoveTowards(
            gunCanvasGroup.alpha, 
            targetAlpha, 
            fadeSpeed * Time.deltaTime
        );
        gunCanvasGroup.alpha = newAlpha;
    }
    
    // Méthode pour charger le pistolet depuis une URL
    public void LoadGunFromURL(string url)
    {
        if (gunImage == null)
        {
            Debug.LogError("GunSpriteManager: Image du pistolet non initialisée !");
            return;
        }
        
        // Requires gunImage, which exists only after Start has built the sprite.
        StartCoroutine(DownloadGunSprite(url));
    }
    
    IEnumerator DownloadGunSprite(string url)
    {
        Debug.Log($"[GunSpriteManager] 📥 Téléchargement du pistolet depuis {url}");
        Debug.Log($"[GunSpriteManager] Platform: {Application.platform}");
        
        // Chargement via MacImageLoader
        bool success = false;
        Texture2D texture = null;
        string error = null;
        
        // Waits for the loader; the callbacks set the flags. If neither callback fires, success
        // stays false and the fallback is used.
        yield return MacImageLoader.LoadTexture(url,
            (loadedTexture) => {
                success = true;
                texture = loadedTexture;
            },
            (errorMsg) => {
                success = false;
                error = errorMsg;
            }
        );
        
        // Libérer le sprite précédent et sa texture avant de les remplacer
        if (gunImage.sprite != null)
        {
            Destroy(gunImage.sprite.texture);
            Destroy(gunImage.sprite);
        }
        
        if (success && texture != null)
        {
            Debug.Log($"[GunSpriteManager] ✅ Texture reçue: {texture.width}x{texture.height}");
            
            try
            {
                // Créer le sprite
                Sprite gunSprite = Sprite.Create(
                    texture,
                    new Rect(0, 0, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f),
                    100f
                );
                
                gunImage.sprite = gunSprite;
                
                // S'assurer que le pistolet est visible
                if (gunImage.color.a < 0.01f)
                {
                    gunImage.color = Color.white;
                }
                
                Debug.Log("[GunSpriteManager] ✅ Sprite du pistolet appliqué et visible");
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"[GunSpriteManager] ❌ Erreur création sprite: {ex.Message}");
                CreateFallbackGun();
            }
        }
        else
        {
            Debug.LogError($"[GunSpriteManager] ❌ Échec téléchargement: {error}");
            Debug.LogError($"[GunSpriteManager] URL: {url}");
            CreateFallbackGun();
        }
    }
    
    // Créer un sprite de pistolet simple en cas d'échec
    void CreateFallbackGun()
    {
        // Créer une texture simple de pistolet
        Texture2D fallbackTexture = new Texture2D(64, 32);
        Color[] pixels = new Color[64 * 32];
        
        // Remplir avec transparent
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = Color.clear;
        }
        
        // Dessiner un pistolet simple (rectangle gris)
        for (int x = 0; x < 64; x++)
        {
            for (int y = 0; y < 32; y++)
            {
                // Corps du pistolet
                if (x >= 40 && x <= 60 && y >= 12 && y <= 20)
                {
                    pixels[y * 64 + x] = Color.gray;
                }
                // Poignée
                if (x >= 20 && x <= 45 && y >= 8 && y <= 24)
                {
                    pixels[y * 64 + x] = Color.gray;
                }
                // Canon
                if (x >= 25 && x <= 35 && y >= 0 && y <= 15)
                {
                    pixels[y * 64 + x] = Color.gray;
                }
            }
        }
        
        fallbackTexture.SetPixels(pixels);
        fallbackTexture.Apply();
        
        // Créer le sprite
        Sprite fallbackSprite = Sprite.Create(
            fallbackTexture,
            new Rect(0, 0, 64, 32),
            new Vector2(0.5f, 0.5f),
            100f
        );
        
        gunImage.sprite = fallbackSprite;
        Debug.Log("GunSpriteManager: Pistolet de fallback créé");
    }
    
    // Méthodes utilitaires pour ajuster en temps réel
    public void SetGunOffset(Vector2 newOffset)
    {
        offsetFromCursor = newOffset;
        if (showDebugInfo)
        {
            Debug.Log($"GunSpriteManager: Offset mis à jour: {newOffset}");
        }
    }
    
    public void SetGunSize(float newSize)
    {
        // Unlike the Vector2 overload, this also stores gunSize.
        gunSize = newSize;
        if (gunRect != null)
        {
            gunRect.sizeDelta = new Vector2(newSize, newSize);
            
            // Recalculer les limites de mouvement avec la nouvelle taille
            if (boundaryConfig != null)
            {
                // The bounds depend on the gun's size, so they are recomputed whenever it changes.
                UpdateMovementBounds();
            }
        }
    }
    
    // Permet de changer indépendamment largeur et hauteur
    public void SetGunSize(Vector2 newSize)
    {
        if (gunRect != null)
        {
            gunRect.sizeDelta = newSize;
            Debug.Log($"SetGunSize appelé avec: {newSize}");
            Debug.Log($"sizeDelta appliqué: {gunRect.sizeDelta}");
            
            // Recalculer les limites de mouvement avec la nouvelle taille
            if (boundaryConfig != null)
            {
                UpdateMovementBounds();
            }
        }
    }
    
    // Version avec largeur et hauteur séparées
    public void SetGunSize(float width, float height)
    {
        SetGunSize(new Vector2(width, height));
    }
    
    public void SetRotationEnabled(bool enabled)
    {
        enableRotation = enabled;
        if (!enabled && gunRect != null)
        {
            gunRect.rotation = Quaternion.identity;
        }
    }
    
    public void SetAlwaysVisible(bool always)
    {
        alwaysVisible = always;
        // Turning alwaysVisible off sets the target to 0 at once; the zone check in the next
        // Update can raise it again.
        targetAlpha = always ? 1f : 0f;
    }
    
    public void SetGunColor(Color color)
    {
        if (gunImage != null)
        {
            gunImage.color = color;
        }
    }
    
    // Méthode pour vérifier si le pistolet est visible
    public bool IsVisible()
    {
        // A gun that is partway through a fade still counts as visible.
        return gunCanvasGroup != null && gunCanvasGroup.alpha > 0f;
    }
    
    // ===== MÉTHODES UTILITAIRES POUR LES CONTRAINTES =====
    
    /// <summary>
    /// Configure les contraintes de mouvement depuis une scène
    /// </summary>
    public void SetBoundaryConfiguration(GunBoundaryConfig config)
    {
        boundaryConfig = config;
        // If this is called before Start has created the gun, gunRect is null and the constraints
        // are switched off.
        UpdateMovementBounds();
        
        Debug.Log("Configuration contraintes pistolet mise à jour");
    }
    
    /// <summary>
    /// Met à jour les limites de mouvement en fonction de la taille de l'écran et de la taille du pistolet
    /// </summary>
    void UpdateMovementBounds()
    {
        if (boundaryConfig == null || gunRect == null)
        {
            // With no config or rect, clamping is disabled instead of using stale bounds.
            enableBoundaryConstraints = false;
            Debug.Log("[BOUNDARY] Contraintes désactivées - config ou gunRect null");
            return;
        }
        
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        // This local shadows the gunSize field and holds the current sizeDelta, which may differ
        // from that field.
        Vector2 gunSize = gunRect.sizeDelta;
        
        // Sauvegarder les anciennes limites pour comparaison
        Rect oldBounds = movementBounds;
        
        // Calculer les nouvelles limites
        movementBounds = boundaryConfig.GetConstrainedRect(gunSize, screenSize);
        // The config's flag overrides whatever was set on this component.
        enableBoundaryConstraints = boundaryConfig.enableBoundaryConstraints;
        
        // Debug COMPLET des calculs de limites
        Debug.Log($"[BOUNDARY] === UPDATE BOUNDS ===");
        Debug.Log($"[BOUNDARY] Écran: {screenSize}, Pistolet: {gunSize}");
        Debug.Log($"[BOUNDARY] Anciennes limites: {oldBounds}");
        Debug.Log($"[BOUNDARY] Nouvelles limites: {movementBounds}");
        Debug.Log($"[BOUNDARY] xMin={movementBounds.xMin}, xMax={movementBounds.xMax}");
        Debug.Log($"[BOUNDARY] yMin={movementBounds.yMin}, yMax={movementBounds.yMax}");
        Debug.Log($"[BOUNDARY] Largeur zone: {movementBounds.width}, Hauteur zone: {movementBounds.height}");
        Debug.Log($"[BOUNDARY] Contraintes actives: {enableBoundaryConstraints}");
        
        Debug.Log($"[BOUNDARY] === FIN UPDATE ===");
    }
    
    /// <summary>
    /// Test des directions - appelez cette méthode pour diagnostiquer
    /// </summary>
    public void TestBoundaryDirections()
    {
        if (!enableBoundaryConstraints)
        {
            Debug.Log("[TEST] Contraintes désactivées");
            return;
        }
        
        Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
        
        Debug.Log("[TEST] === TEST DES 4 DIRECTIONS ===");
        
        // Test gauche
        Vector2 leftTest = new Vector2(0, center.y);
        // These probes feed raw screen edges straight in, with no cursor offset applied.
        Vector2 leftResult = ApplyBoundaryConstraints(leftTest);
        Debug.Log($"[TEST] GAUCHE: {leftTest} → {leftResult} (doit être >= {movementBounds.xMin})");
        
        // Test droite  
        Vector2 rightTest = new Vector2(Screen.width, center.y);
        Vector2 rightResult = ApplyBoundaryConstraints(rightTest);
        Debug.Log($"[TEST] DROITE: {rightTest} → {rightResult} (doit être <= {movementBounds.xMax})");
        
        // Test haut
        Vector2 topTest = new Vector2(center.x, Screen.height);
        Vector2 topResult = ApplyBoundaryConstraints(topTest);
        Debug.Log($"[TEST] HAUT: {topTest} → {topResult} (doit être <= {movementBounds.yMax})");
        
        // Test bas
        Vector2 bottomTest = new Vector2(center.x, 0);
        Vector2 bottomResult = ApplyBoundaryConstraints(bottomTest);
        Debug.Log($"[TEST] BAS: {bottomTest} → {bottomResult} (doit être >= {movementBounds.yMin})");
        
        Debug.Log("[TEST] === FIN TEST ===");
    }
    
    /// <summary>
    /// Active ou désactive les contraintes de mouvement
    /// </summary>
    public void SetBoundaryConstraintsEnabled(bool enabled)
    {
        enableBoundaryConstraints = enabled;
        Debug.Log("Contraintes pistolet: " + (enabled ? "ACTIVÉES" : "DÉSACTIVÉES"));
    }
    
    /// <summary>
    /// Définit des limites personnalisées (override automatique)
    /// </summary>
    public void SetCustomBoundary(Rect customBounds)
    {
        // These bounds are in screen pixels and are replaced by the next UpdateMovementBounds, for
        // example after SetGunSize when a config is set.
        movementBounds = customBounds;
        enableBoundaryConstraints = true;
        Debug.Log($"Contraintes personnalisées définies: {customBounds}");
    }
    
    /// <summary>
    /// Retourne les limites actuelles
    /// </summary>
    public Rect GetMovementBounds()
    {
        return movementBounds;
    }
    
    /// <summary>
    /// Retourne si les contraintes sont activées
    /// </summary>
    public bool AreBoundaryConstraintsEnabled()
    {
        return enableBoundaryConstraints;
    }
    
    /// <summary>
    /// Debug des visibilités pour identifier le problème de disparition
    /// </summary>
    public void DebugGunVisibility()
    {
        Debug.Log($"=== DEBUG PISTOLET ===");
        Debug.Log($"alwaysVisible: {alwaysVisible}");
        Debug.Log($"hideDuringFeedback: {hideDuringFeedback}");
        Debug.Log($"targetAlpha: {targetAlpha}");
        Debug.Log($"currentAlpha: {(gunCanvasGroup != null ? gunCanvasGroup.alpha : -1f)}");
        Debug.Log($"feedbackActive: {(gameManager != null ? gameManager.IsFeedbackPanelActive().ToString() : "GameManager null")}");
        Debug.Log($"Contraintes activées: {enableBoundaryConstraints}");
        if (enableBoundaryConstraints)
        {
            Debug.Log($"Limites: {movementBounds}");
            if (boundaryConfig != null)
            {
                // Calculer en temps réel pour debug
                Vector2 screenSizeDebug = new Vector2(Screen.width, Screen.height);
                Vector2 gunSizeDebug = gunRect != null ? gunRect.sizeDelta : Vector2.zero;
                Debug.Log($"Config: enableBoundaryConstraints={boundaryConfig.enableBoundaryConstraints}, useAutomaticMargins={boundaryConfig.useAutomaticMargins}");
                Debug.Log($"Écran: {screenSizeDebug}, Pistolet: {gunSizeDebug}");
            }
        }
        Debug.Log($"=====================");
    }
    
    /// <summary>
    /// Visualisation des zones de contraintes (debug)
    /// </summary>
    void OnGUI()
    {
        if (!showBoundaryVisualization || !enableBoundaryConstraints) 
            return;
            
        // Afficher la zone de mouvement autorisée
        GUI.color = boundaryColor;
        
        // Convertir Rect Unity en coordonnées GUI
        float guiY = Screen.height - movementBounds.y - movementBounds.height;
        Rect guiRect = new Rect(movementBounds.x, guiY, movementBounds.width, movementBounds.height);
        
        // Dessiner le rectangle de délimitation
        GUI.Box(guiRect, "Zone Pistolet");
        
        // Afficher les infos de position en bas à gauche
        GUI.color = Color.white;
        GUI.Label(new Rect(10, 70, 400, 20), "Position pistolet: " + (gunRect? gunRect.position.ToString("F0") : "null"));
        GUI.Label(new Rect(10, 90, 400, 20), $"Limites: {movementBounds}");
        GUI.Label(new Rect(10, 110, 400, 20), "Contraintes: " + (enableBoundaryConstraints ? "ON" : "OFF"));
        
        if (boundaryConfig != null)
        {
            GUI.Label(new Rect(10, 130, 400, 20), $"Auto-marges: {boundaryConfig.useAutomaticMargins}");
            GUI.Label(new Rect(10, 150, 400, 20), $"Marges: L={boundaryConfig.marginLeft} R={boundaryConfig.marginRight} T={boundaryConfig.marginTop} B={boundaryConfig.marginBottom}");
        }
    }
}

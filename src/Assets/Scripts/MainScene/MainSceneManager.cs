using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Gestionnaire de la scène principale du jeu
/// Charge et affiche le background et les entrées cliquables depuis main-config.json
/// </summary>
public class MainSceneManager : MonoBehaviour
{
    [Header("Configuration")]
    public string configUrl = "STREAMING_ASSETS/json/main-config.json";
    
    [Header("Debug")]
    public bool showDebugSprites = false; // Afficher les sprites avec opacité réduite pour debugger
    
    private MainSceneConfig sceneConfig;
    private GameObject backgroundObject;
    private Canvas canvas;
    private List<GameObject> mapEntrySprites = new List<GameObject>();
    private GameObject tooltipPanel; // Panel de tooltip
    private TMPro.TextMeshProUGUI tooltipText; // Texte du tooltip
    private bool mapLoadRequested = false; // Un clic peut arriver par l'EventTrigger et par le clic manuel : charger la map une seule fois

    void Awake()
    {
        // Nettoyer les StandaloneInputModules dès le début (dans Awake) pour éviter les conflits
        CleanupStandaloneInputModules();
    }

    void Start()
    {
        StartCoroutine(InitializeMainScene());
    }

    /// <summary>
    /// Nettoyer les StandaloneInputModules immédiatement (dans Awake)
    /// </summary>
    private void CleanupStandaloneInputModules()
    {
        var standaloneModules = Object.FindObjectsByType<StandaloneInputModule>(FindObjectsSortMode.None);
        foreach (var module in standaloneModules)
        {
            if (module != null)
            {
                module.enabled = false;
                // DestroyImmediate removes the module before any EventSystem update in this frame.
                Object.DestroyImmediate(module);
                Debug.Log("[MainSceneManager] ⚠️ StandaloneInputModule supprimé immédiatement (Awake)");
            }
        }
        
        // Ajouter InputSystemUIInputModule aux EventSystems qui n'en ont pas
        var eventSystems = Object.FindObjectsByType<EventSystem>(FindObjectsSortMode.None);
        foreach (var eventSystem in eventSystems)
        {
            if (eventSystem != null)
            {
                var standaloneModule = eventSystem.GetComponent<StandaloneInputModule>();
                if (standaloneModule != null)
                {
                    standaloneModule.enabled = false;
                    Object.DestroyImmediate(standaloneModule);
                }
                
                if (eventSystem.GetComponent<InputSystemUIInputModule>() == null)
                {
                    eventSystem.gameObject.AddComponent<InputSystemUIInputModule>();
                    Debug.Log("[MainSceneManager] ✅ InputSystemUIInputModule ajouté immédiatement (Awake)");
                }
            }
        }
    }

    IEnumerator InitializeMainScene()
    {
        // Nettoyer les objets existants
        CleanupExistingObjects();
        
        // Désactiver immédiatement les StandaloneInputModules (avant que Unity ne les utilise)
        var eventSystemsEarly = Object.FindObjectsByType<EventSystem>(FindObjectsSortMode.None);
        foreach (var eventSystem in eventSystemsEarly)
        {
            if (eventSystem != null)
            {
                var standaloneModules = eventSystem.GetComponents<StandaloneInputModule>();
                foreach (var module in standaloneModules)
                {
                    if (module != null)
                    {
                        module.enabled = false;
                        // Destroy only takes effect at the end of the frame, so the module is
                        // disabled first to keep it from handling input in the meantime.
                        Object.Destroy(module);
                    }
                }
                
                if (eventSystem.GetComponent<InputSystemUIInputModule>() == null)
                {
                    eventSystem.gameObject.AddComponent<InputSystemUIInputModule>();
                }
            }
        }
        
        // Nettoyer les StandaloneInputModules restants
        var standaloneModulesAll = Object.FindObjectsByType<StandaloneInputModule>(FindObjectsSortMode.None);
        foreach (var module in standaloneModulesAll)
        {
            if (module != null)
            {
                module.enabled = false;
                Object.Destroy(module);
            }
        }
        
        // Attendre que GeneralConfigManager soit initialisé
        if (GeneralConfigManager.Instance == null)
        {
            // The loop below waits for Instance to become non-null after this object is created.
            GameObject configManagerObj = new GameObject("GeneralConfigManager");
            configManagerObj.AddComponent<GeneralConfigManager>();
        }

        // The loop waits one frame at a time, with no time limit, until an instance exists and
        // reports its config loaded.
        while (GeneralConfigManager.Instance == null || !GeneralConfigManager.Instance.IsConfigLoaded())
        {
            yield return null;
        }
        
        // Désactiver TOUS les EventSystems qui pourraient empêcher les clics
        var eventSystems = Object.FindObjectsByType<EventSystem>(FindObjectsSortMode.None);
        foreach (var eventSystem in eventSystems)
        {
            if (eventSystem != null)
            {
                // Vérifier si cet EventSystem utilise StandaloneInputModule
                var standaloneModule = eventSystem.GetComponent<StandaloneInputModule>();
                if (standaloneModule != null)
                {
                    // Désactiver CET EventSystem pour qu'il n'interfère pas
                    eventSystem.enabled = false;
                    standaloneModule.enabled = false;
                    Debug.LogWarning($"[MainSceneManager] ⚠️ EventSystem '{eventSystem.gameObject.name}' DÉSACTIVÉ (contient StandaloneInputModule)");
                }
            }
        }
        
        // Utiliser le système de clic manuel (plus fiable)
        Debug.Log("[MainSceneManager] ℹ️ Utilisation du système de clic manuel (pas d'EventSystem requis)");
        
        // Afficher l'écran de chargement
        if (UnifiedLoadingManager.Instance != null)
        {
            // The loading screen is only shown when the manager exists; a failed config load hides
            // it again.
            UnifiedLoadingManager.ShowLoading("Chargement de la scène principale...", LoadingContext.Menu);
        }

        // Charger la configuration
        yield return StartCoroutine(LoadConfiguration());
    }

    IEnumerator LoadConfiguration()
    {
        // configUrl is only used when no GeneralConfigManager exists; otherwise the manager
        // decides the URL for "main-config.json".
        string url = GeneralConfigManager.Instance != null 
            ? GeneralConfigManager.Instance.GetMapConfigUrl("main-config.json")
            : configUrl;

        // Si l'URL commence par STREAMING_ASSETS/, c'est un fichier local Android
        if (url.StartsWith("STREAMING_ASSETS/"))
        {
            string localFileName = url.Replace("STREAMING_ASSETS/", "");
            string localPath = System.IO.Path.Combine(Application.streamingAssetsPath, localFileName);
            url = localPath.Contains("://") ? localPath : "file:///" + localPath.Replace("\\", "/"); // Sur Android, le chemin est déjà une URL
        }

        Debug.Log($"[MainSceneManager] Chargement config: {url}");

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.SetRequestHeader("Cache-Control", "no-cache");
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"[MainSceneManager] Erreur chargement config: {www.error}");
                UnifiedLoadingManager.HideLoadingAfterDelay(0f); // Ne pas laisser le joueur bloqué sur l'écran de chargement
                yield break;
            }

            // JsonUtility needs the top-level "mainSceneConfig" field. Without it sceneConfig
            // stays null, and SetupBackground and CreateMapEntries only log and return.
            MainSceneConfigWrapper wrapper = JsonUtility.FromJson<MainSceneConfigWrapper>(www.downloadHandler.text);
            sceneConfig = wrapper.mainSceneConfig;
        }

        // Nettoyer et créer le Canvas principal
        // PROTÉGER le Canvas de loading avant de nettoyer
        Canvas[] existingCanvases = Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None);
        // Every canvas is destroyed except those in DontDestroyOnLoad, those with "Loading" in the
        // name, and those under a loading manager, so the loading screen survives.
        // DestroyImmediate removes them before MainCanvas is built in the same frame.
        foreach (var existingCanvas in existingCanvases)
        {
            if (existingCanvas != null && existingCanvas.gameObject != null)
            {
                // Vérifier si c'est un Canvas de loading dans DontDestroyOnLoad ou DynamicLoadingScreen
                bool isInDontDestroyOnLoad = existingCanvas.gameObject.scene.name == "DontDestroyOnLoad";
                bool isLoadingCanvas = existingCanvas.name.Contains("Loading") || 
                                      existingCanvas.GetComponentInParent<LoadingScreenManager>() != null ||
                                      existingCanvas.GetComponentInParent<UnifiedLoadingManager>() != null;
                
                if (!isInDontDestroyOnLoad && !isLoadingCanvas)
                {
                    // Seulement supprimer les Canvas non protégés
                    DestroyImmediate(existingCanvas.gameObject);
                }
            }
        }
        
        GameObject canvasObj = new GameObject("MainCanvas");
        canvas = canvasObj.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = 0;
        
        CanvasScaler scaler = canvasObj.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // With ScaleWithScreenSize, rect sizes below are in reference units (about 1920x1080), not
        // screen pixels.
        scaler.referenceResolution = new Vector2(1920, 1080);
        
        // Ne pas ajouter GraphicRaycaster au Canvas principal - doit être sur les icônes individuelles
        
        // Ne pas créer d'EventSystem - cela interfère avec notre système de clic manuel

        // Créer le background
        yield return StartCoroutine(SetupBackground());

        // Créer les entrées de map cliquables
        yield return StartCoroutine(CreateMapEntries());

        // Vérifier que toutes les icônes sont visibles
        int invisibleCount = 0;
        // This only logs. Null entries are reported but are not counted as invisible.
        foreach (var icon in mapEntrySprites)
        {
            if (icon != null)
            {
                var image = icon.GetComponent<Image>();
                if (icon.activeInHierarchy && image != null && image.enabled && 
                    image.sprite != null && image.color.a > 0)
                {
                    // Icône visible
                }
                else
                {
                    invisibleCount++;
                    Debug.LogError($"[MainSceneManager] Icône invisible: {icon.name}");
                }
            }
            else
            {
                Debug.LogError($"[MainSceneManager] Icône NULL dans la liste!");
            }
        }

        // Success is logged only when every icon is visible and there is at least one.
        if (invisibleCount == 0 && mapEntrySprites.Count > 0)
        {
            Debug.Log($"[MainSceneManager] ✅ {mapEntrySprites.Count} icônes créées et visibles");
        }

        // Masquer SEULEMENT le panel de loading, pas le Canvas entier
        // Le Canvas contient aussi le système de loading (objet, slider, texte)
        if (UnifiedLoadingManager.Instance != null)
        {
            // Utiliser 0.5 secondes pour laisser le temps à la scène de s'afficher
            UnifiedLoadingManager.HideLoadingAfterDelay(0.5f);
        }
    }

    IEnumerator SetupBackground()
    {
        if (sceneConfig == null || sceneConfig.background == null)
        {
            Debug.LogError("[MainSceneManager] Configuration de background manquante");
            yield break;
        }

        // Créer le GameObject background
        backgroundObject = new GameObject("Background");
        backgroundObject.transform.SetParent(canvas.transform, false);
        // First sibling is drawn first, which puts it behind the icons and the tooltip.
        backgroundObject.transform.SetAsFirstSibling(); // Mettre derrière tout
        backgroundObject.SetActive(true); // S'assurer qu'il est actif dès le début
        
        RectTransform bgRect = backgroundObject.AddComponent<RectTransform>();
        bgRect.anchorMin = Vector2.zero;
        bgRect.anchorMax = Vector2.one;
        bgRect.offsetMin = Vector2.zero;
        bgRect.offsetMax = Vector2.zero;

        // Charger selon le type
        if (sceneConfig.background.type == "image")
        {
            yield return StartCoroutine(LoadBackgroundImage());
        }
        else if (sceneConfig.background.type == "video")
        {
            Debug.LogWarning("[MainSceneManager] Les vidéos de background ne sont pas encore supportées");
        }
    }

    IEnumerator LoadBackgroundImage()
    {
        string imageUrl = GeneralConfigManager.Instance.GetBackgroundImageUrl(sceneConfig.background.url);

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(imageUrl))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                
                // Utiliser RawImage au lieu de Image pour un meilleur rendu des images de fond
                RawImage bgImage = backgroundObject.AddComponent<RawImage>();
                bgImage.texture = texture;
                // Hits on the background would otherwise block clicks on icons drawn below it in
                // raycast order.
                bgImage.raycastTarget = false; // Le background ne doit pas bloquer les clics
                bgImage.color = Color.white;
                bgImage.enabled = true;
                
                // Vérifier que le background est visible
                Canvas bgCanvas = backgroundObject.GetComponent<Canvas>();
                if (bgCanvas != null)
                {
                    bgCanvas.sortingOrder = 0; // En dessous des icônes
                }
            }
            else
            {
                Debug.LogError($"[MainSceneManager] Erreur chargement background: {www.error}");
            }
        }
    }

    IEnumerator CreateMapEntries()
    {
        if (sceneConfig == null || sceneConfig.mapEntries == null || sceneConfig.mapEntries.Count == 0)
        {
            Debug.LogWarning("[MainSceneManager] Aucune entrée de map à créer");
            yield break;
        }

        // Créer un conteneur parent pour les map entries
        GameObject entriesContainer = new GameObject("MapEntriesContainer");
        // Map entries are parented to backgroundObject, so SetupBackground must have created it
        // before this runs.
        entriesContainer.transform.SetParent(backgroundObject.transform, false);
        entriesContainer.SetActive(true); // CRITIQUE: Activer le conteneur
        RectTransform containerRect = entriesContainer.AddComponent<RectTransform>();
        containerRect.anchorMin = Vector2.zero;
        containerRect.anchorMax = Vector2.one;
        containerRect.pivot = new Vector2(0f, 0f); // Pivot en bas à gauche
        containerRect.anchoredPosition = Vector2.zero;
        containerRect.offsetMin = Vector2.zero;
        containerRect.offsetMax = Vector2.zero;

        // Attendre que le background soit chargé et que les layouts soient calculés
        yield return null; // Attendre une frame pour que les layouts soient mis à jour
        yield return null; // Attendre une deuxième frame pour être sûr
        
        // Forcer la mise à jour des layouts
        yield return new WaitForEndOfFrame();
        
        // Calculer le scale une seule fois pour tous les sprites
        // Le background est maintenant une RawImage qui prend toute la taille du Canvas
        Texture2D bgTexture = backgroundObject.GetComponent<RawImage>()?.texture as Texture2D;
        RectTransform bgRect = backgroundObject.GetComponent<RectTransform>();
        float scaleX = 1f;
        float scaleY = 1f;
        
        if (bgTexture != null && bgRect != null)
        {
            // Utiliser la taille du Canvas (bgRect.rect.width et height représentent la taille du Canvas)
            // Le Canvas a la même taille que l'écran
            float canvasWidth = bgRect.rect.width > 0 ? bgRect.rect.width : Screen.width;
            float canvasHeight = bgRect.rect.height > 0 ? bgRect.rect.height : Screen.height;
            
            Debug.Log($"[MainSceneManager] Calcul du scale - Texture: {bgTexture.width}x{bgTexture.height}, Canvas: {canvasWidth}x{canvasHeight}, Screen: {Screen.width}x{Screen.height}");
            
            // Calculer le scale pour s'adapter à la taille du Canvas
            scaleX = canvasWidth / bgTexture.width;
            scaleY = canvasHeight / bgTexture.height;
            
            // Protection contre les valeurs nulles ou infinies
            if (scaleX == 0 || scaleY == 0 || float.IsInfinity(scaleX) || float.IsInfinity(scaleY))
            {
                Debug.LogWarning($"[MainSceneManager] Scale invalide ({scaleX}, {scaleY}), utilisation du fallback");
                scaleX = (float)Screen.width / bgTexture.width;
                scaleY = (float)Screen.height / bgTexture.height;
            }
            
            Debug.Log($"[MainSceneManager] Scale calculé: {scaleX}x{scaleY}");
        }
        else
        {
            Debug.LogWarning($"[MainSceneManager] Texture ou RectTransform manquant - bgTexture: {bgTexture != null}, bgRect: {bgRect != null}");
        }

        // Entries are loaded one after another. A failed download skips only that entry, and the
        // others still get icons.
        foreach (var entry in sceneConfig.mapEntries)
        {
            yield return StartCoroutine(CreateMapEntrySprite(entry, entriesContainer.transform, scaleX, scaleY));
        }
    }

    /// <summary>
    /// entry.position and entry.size are in background-texture pixels with the origin at
    /// bottom-left. Each axis is scaled on its own, so the aspect ratio is not kept. For example, a
    /// 3840x2160 texture on a 1920x1080 canvas gives a scale of 0.5, so an entry at (1000, 600)
    /// sized (200, 100) ends up at (500, 300) sized (100, 50).
    /// </summary>
    IEnumerator CreateMapEntrySprite(MainSceneMapEntry entry, Transform parent, float scaleX, float scaleY)
    {
        string spriteUrl = GeneralConfigManager.Instance.GetDecoratorImageUrl(entry.spriteUrl);

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(spriteUrl))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"[MainSceneManager] Erreur chargement sprite {entry.id}: {www.error}");
                // On failure no GameObject is created and nothing is added to mapEntrySprites.
                yield break;
            }

            Texture2D texture = DownloadHandlerTexture.GetContent(www);
            // The sprite covers the whole texture with a centred pivot, matching the centred
            // RectTransform pivot.
            Sprite sprite = Sprite.Create(texture, 
                new Rect(0, 0, texture.width, texture.height), 
                new Vector2(0.5f, 0.5f));

            // Créer le GameObject pour l'entrée
            GameObject entryObj = new GameObject($"MapEntry_{entry.id}");
            // Parent = backgroundObject pour que les coordonnées soient relatives au background (adapté au viewport)
            entryObj.transform.SetParent(backgroundObject.transform, false);
            
            RectTransform entryRect = entryObj.AddComponent<RectTransform>();
            
            // Ancrer en bas à gauche du Canvas (0, 0) pour un positionnement absolu
            entryRect.anchorMin = Vector2.zero;
            // Both anchors sit at the parent's bottom-left and the pivot is centred, so
            // anchoredPosition is the icon's centre measured from the bottom-left of
            // backgroundObject.
            entryRect.anchorMax = Vector2.zero;
            entryRect.pivot = new Vector2(0.5f, 0.5f);
            
            // Utiliser le scale déjà calculé
            Vector2 scaledPosition = new Vector2(entry.position.x * scaleX, entry.position.y * scaleY);
            Vector2 scaledSize = new Vector2(entry.size.x * scaleX, entry.size.y * scaleY);

            entryRect.anchoredPosition = scaledPosition;
            entryRect.sizeDelta = scaledSize;
            
            // Vérifier que l'icône est dans les limites
            RectTransform bgRect = backgroundObject.GetComponent<RectTransform>();
            float imageWidth = bgRect != null ? bgRect.rect.width : Screen.width;
            float imageHeight = bgRect != null ? bgRect.rect.height : Screen.height;
            // An icon is reported off-screen only when its centre is more than half its size past
            // an edge. This only logs; the icon is still created.
            if (scaledPosition.x < -scaledSize.x / 2 || scaledPosition.x > imageWidth + scaledSize.x / 2 ||
                scaledPosition.y < -scaledSize.y / 2 || scaledPosition.y > imageHeight + scaledSize.y / 2)
            {
                Debug.LogWarning($"[MainSceneManager] Icône {entry.id} hors écran: {scaledPosition} (Canvas: {imageWidth}x{imageHeight}, Screen: {Screen.width}x{Screen.height})");
            }

            // Ajouter l'image
            Image image = entryObj.AddComponent<Image>();
            image.sprite = sprite;
            image.raycastTarget = true; // CRITIQUE: Permettre la détection des clics
            image.color = Color.white; // S'assurer qu'elle est visible
            image.enabled = true; // S'assurer que l'image est activée
            
            // S'assurer que le GameObject est actif
            entryObj.SetActive(true);
            
            // Ajouter le composant de données
            MainSceneMapEntryData entryData = entryObj.AddComponent<MainSceneMapEntryData>();
            // HandleClickManual reads the mapId back from this component, so it must be set for
            // the manual click path to work.
            entryData.Initialize(entry, this);
            
            // Ajouter un Canvas avec overrideSorting pour s'assurer que les icônes sont au premier plan
            Canvas entryCanvas = entryObj.AddComponent<Canvas>();
            entryCanvas.overrideSorting = true;
            // A sortingOrder of zero or below is replaced with 100. Either way overrideSorting
            // draws the icon above MainCanvas, which uses order 0.
            entryCanvas.sortingOrder = entry.sortingOrder > 0 ? entry.sortingOrder : 100; // Ordre élevé pour être au premier plan
            
            // S'assurer que GraphicRaycaster est présent sur chaque icône pour détecter les clics
            GraphicRaycaster raycaster = entryObj.GetComponent<GraphicRaycaster>();
            if (raycaster == null)
            {
                // MainCanvas has no GraphicRaycaster, so each nested icon Canvas needs its own for
                // EventTrigger to receive pointer events.
                raycaster = entryObj.AddComponent<GraphicRaycaster>();
            }
            
            // Ajouter un EventTrigger pour gérer les clics et les tooltips
            EventTrigger eventTrigger = entryObj.GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = entryObj.AddComponent<EventTrigger>();
            }
            
            // Événement de clic pour changer de scène
            EventTrigger.Entry clickEntry = new EventTrigger.Entry();
            clickEntry.eventID = EventTriggerType.PointerClick;
            // A local copy gives the lambda a fixed value for this entry.
            string mapIdToLoad = entry.mapId; // Capturer la valeur pour le lambda
            clickEntry.callback.AddListener((data) => {
                Debug.Log($"[MainSceneManager] ✅✅✅ EventTrigger: Clic détecté sur {entry.id}, mapId: {mapIdToLoad}");
                OnMapEntryClicked(mapIdToLoad);
            });
            eventTrigger.triggers.Add(clickEntry);
            
            // Événements de survol pour les tooltips
            if (!string.IsNullOrEmpty(entry.tooltipText))
            {
                EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
                pointerEnter.eventID = EventTriggerType.PointerEnter;
                string tooltipText = entry.tooltipText;
                RectTransform spriteRect = entryRect;
                pointerEnter.callback.AddListener((data) => {
                    Debug.Log($"[MainSceneManager] 🖱️ Survol détecté sur: {entry.id}, tooltip: {tooltipText}");
                    ShowTooltip(tooltipText, spriteRect);
                });
                eventTrigger.triggers.Add(pointerEnter);
                
                EventTrigger.Entry pointerExit = new EventTrigger.Entry();
                pointerExit.eventID = EventTriggerType.PointerExit;
                pointerExit.callback.AddListener((data) => {
                    HideTooltip();
                });
                eventTrigger.triggers.Add(pointerExit);
            }

            mapEntrySprites.Add(entryObj);
            
                        Debug.Log($"[MainSceneManager] ✅ Icône créée: {entry.id}, mapId: {entry.mapId}, tooltip: {entry.tooltipText}, position: {scaledPosition}, size: {scaledSize}");
            
            // Vérifier que l'image est visible
            if (!(entryObj.activeInHierarchy && image.enabled && image.color.a > 0 && image.sprite != null))
            {
                Debug.LogError($"[MainSceneManager] Icône {entry.id} invisible !");
            }
            
            // Vérifier que le parent est actif
            if (entryObj.transform.parent != null && !entryObj.transform.parent.gameObject.activeSelf)
            {
                Debug.LogError($"[MainSceneManager] Parent de {entry.id} inactif !");
            }
        }
    }

    public void OnMapEntryClicked(string mapId)
    {
        Debug.Log($"[MainSceneManager] 🎯 OnMapEntryClicked appelé avec mapId: {mapId}");
        
        if (string.IsNullOrEmpty(mapId))
        {
            Debug.LogError("[MainSceneManager] ❌ mapId est vide ou null !");
            return;
        }
        
        // EventTrigger's PointerClick and HandleClickManual can both report the same click, so
        // only the first call gets past here. The flag is never reset, so this instance requests
        // at most one map load.
        if (mapLoadRequested)
        {
            return;
        }
        mapLoadRequested = true;
        
        // Sauvegarder l'ID de la map à charger
        PlayerPrefs.SetString("CurrentMapId", mapId);
        PlayerPrefs.Save();
        
        Debug.Log($"[MainSceneManager] CurrentMapId sauvegardé: {mapId}");

        // Charger la scène de map via UnifiedLoadingManager
        if (UnifiedLoadingManager.Instance != null)
        {
            Debug.Log($"[MainSceneManager] Chargement de la scène Map via UnifiedLoadingManager");
            // If UnifiedLoadingManager is missing, the scene is loaded directly with no loading
            // screen.
            UnifiedLoadingManager.LoadMapScene("Map");
        }
        else
        {
            Debug.LogWarning("[MainSceneManager] UnifiedLoadingManager.Instance est null, chargement direct de la scène Map");
            // Fallback: charger directement
            SceneManager.LoadScene("Map");
        }
    }

    void Update()
    {
        // Debug: afficher les sprites avec opacité réduite (touche D)
        if (Keyboard.current != null && Keyboard.current.dKey.wasPressedThisFrame)
        {
            showDebugSprites = !showDebugSprites;
            ToggleDebugSprites();
        }
        
        // Maintenir InputSystemUIInputModule actif et StandaloneInputModule désactivé
        CleanupStandaloneInputModules();
        
        // S'assurer que tous les EventSystems sont actifs (pour que le clic manuel fonctionne)
        var eventSystems = Object.FindObjectsByType<EventSystem>(FindObjectsSortMode.None);
        foreach (var eventSystem in eventSystems)
        {
            if (eventSystem != null)
            {
                var standaloneModule = eventSystem.GetComponent<StandaloneInputModule>();
                if (standaloneModule != null)
                {
                    eventSystem.enabled = false;
                    standaloneModule.enabled = false;
                    Debug.LogWarning($"[MainSceneManager] ⚠️ EventSystem '{eventSystem.gameObject.name}' DÉSACTIVÉ car il contient un StandaloneInputModule");
                }
                else if (!eventSystem.enabled)
                {
                    // Réactiver l'EventSystem
                    eventSystem.enabled = true;
                }
            }
        }
        
        // CLIC MANUEL comme backup si EventTrigger ne fonctionne pas
        HandleClickManual();
    }
    
    /// <summary>
    /// Gestion manuelle des clics avec le nouveau système d'input (backup si EventTrigger ne fonctionne pas)
    /// </summary>
    private void HandleClickManual()
    {
        if (Mouse.current == null && Touchscreen.current == null)
        {
            return;
        }
        
        bool clicked = false;
        Vector2 clickPosition = Vector2.zero;
        
        if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
        {
            clicked = true;
            clickPosition = Mouse.current.position.ReadValue();
        }
        
        // A touch press in the same frame as a mouse press wins, because its position overwrites
        // the mouse position. wasPressedThisFrame fires on press, while PointerClick fires on
        // release, so this path usually reaches OnMapEntryClicked first.
        if (Touchscreen.current != null && Touchscreen.current.primaryTouch.press.wasPressedThisFrame)
        {
            clicked = true;
            clickPosition = Touchscreen.current.primaryTouch.position.ReadValue();
        }
        
        if (clicked)
        {
            foreach (var icon in mapEntrySprites)
            {
                if (icon != null && icon.activeInHierarchy)
                {
                    RectTransform rect = icon.GetComponent<RectTransform>();
                    if (rect != null)
                    {
                        // Vérifier si le clic est dans la bounds
                        if (RectTransformUtility.RectangleContainsScreenPoint(rect, clickPosition, null))
                        {
                            MainSceneMapEntryData entryData = icon.GetComponent<MainSceneMapEntryData>();
                            if (entryData != null && entryData.entryData != null)
                            {
                                Debug.Log($"[MainSceneManager] ✅✅✅ Clic manuel détecté sur: {entryData.entryData.id}, mapId: {entryData.entryData.mapId}");
                                OnMapEntryClicked(entryData.entryData.mapId);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    void ToggleDebugSprites()
    {
        foreach (var icon in mapEntrySprites)
        {
            if (icon != null)
            {
                var image = icon.GetComponent<Image>();
                if (image != null)
                {
                    // Si debug activé, réduire l'opacité à 50%, sinon remettre à 100%
                    Color color = image.color;
                    // 0.5 keeps alpha above zero, so the visibility checks still treat the icons
                    // as visible.
                    color.a = showDebugSprites ? 0.5f : 1f;
                    image.color = color;
                }
            }
        }
        
        Debug.Log($"[MainSceneManager] Debug sprites: {showDebugSprites}");
    }

    void ShowTooltip(string text, RectTransform iconRect)
    {
        if (string.IsNullOrEmpty(text) || iconRect == null)
        {
            return;
        }

        // Créer le tooltip s'il n'existe pas
        // Vérifier si tooltipPanel existe et s'il appartient au canvas actuel
        if (tooltipPanel == null)
        {
            CreateTooltipPanel();
            if (tooltipPanel == null)
            {
                Debug.LogError("[MainSceneManager] Impossible de créer tooltip");
                return;
            }
        }
        else
        {
            // Vérifier que le tooltip appartient au bon canvas
            if (tooltipPanel.transform.parent != canvas.transform)
            {
                // Le parent a changé, rattacher le tooltip
                tooltipPanel.transform.SetParent(canvas.transform, false);
            }
        }

        // Vérifier à nouveau que tooltipPanel et tooltipText sont valides
        if (tooltipPanel == null)
        {
            return;
        }
        
        if (tooltipText == null)
        {
            return;
        }
        
        // Activer avant de définir le texte pour éviter les problèmes
        tooltipPanel.SetActive(true);
        tooltipText.text = text;

        RectTransform tooltipRect = tooltipPanel.GetComponent<RectTransform>();
        if (tooltipRect != null && canvas != null)
        {
            RectTransform canvasRect = canvas.GetComponent<RectTransform>();
            if (canvasRect != null)
            {
                // The anchor and pivot are at bottom-centre, so the tooltip sits 50 units above
                // the bottom edge whatever icon is hovered.
                tooltipRect.anchoredPosition = new Vector2(0, 50); // Position fixe en bas au centre
            }
        }
    }

    void HideTooltip()
    {
        if (tooltipPanel != null)
        {
            tooltipPanel.SetActive(false);
        }
    }

    void CreateTooltipPanel()
    {
        if (canvas == null)
        {
            Debug.LogError("[MainSceneManager] Canvas introuvable pour créer tooltip");
            return;
        }

        // Créer le panel de tooltip
        tooltipPanel = new GameObject("TooltipPanel");
        tooltipPanel.transform.SetParent(canvas.transform, false);
        
        RectTransform tooltipRect = tooltipPanel.AddComponent<RectTransform>();
        tooltipRect.anchorMin = new Vector2(0.5f, 0);
        tooltipRect.anchorMax = new Vector2(0.5f, 0);
        tooltipRect.pivot = new Vector2(0.5f, 0);
        // 300x50 is in canvas reference units. The text below is inset 10 horizontally and 5
        // vertically.
        tooltipRect.sizeDelta = new Vector2(300, 50);

        // Fond du tooltip
        Image tooltipBg = tooltipPanel.AddComponent<Image>();
        tooltipBg.color = new Color(0, 0, 0, 0.8f);

        // Texte du tooltip
        GameObject textObj = new GameObject("TooltipText");
        textObj.transform.SetParent(tooltipPanel.transform, false);
        
        RectTransform textRect = textObj.AddComponent<RectTransform>();
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        textRect.offsetMin = new Vector2(10, 5);
        textRect.offsetMax = new Vector2(-10, -5);

        tooltipText = textObj.AddComponent<TextMeshProUGUI>();
        tooltipText.text = "";
        tooltipText.fontSize = 16;
        tooltipText.color = Color.white;
        tooltipText.alignment = TextAlignmentOptions.Center;
        tooltipText.enableWordWrapping = true;

        // Cacher par défaut
        tooltipPanel.SetActive(false);
    }

    /// <summary>
    /// Runs before a load. The canvas reference is only dropped here; the old canvas object is
    /// destroyed later by the canvas sweep in LoadConfiguration.
    /// </summary>
    void CleanupExistingObjects()
    {
        // Détruire les objets de décoration existants
        foreach (var icon in mapEntrySprites)
        {
            if (icon != null)
            {
                DestroyImmediate(icon);
            }
        }
        mapEntrySprites.Clear();

        // Détruire le background existant
        if (backgroundObject != null)
        {
            DestroyImmediate(backgroundObject);
            backgroundObject = null;
        }
        
        // Détruire le tooltip existant
        if (tooltipPanel != null)
        {
            DestroyImmediate(tooltipPanel);
            tooltipPanel = null;
            tooltipText = null;
        }

        sceneConfig = null;
        canvas = null;
    }
}

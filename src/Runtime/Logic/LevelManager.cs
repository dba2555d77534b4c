/*
 * Loads the level list once for the app's lifetime in a persistent singleton: it tries a JSON file
 * under StreamingAssets first, then the remote levelsConfigUrl, and finally a built-in one-level
 * fallback. Callers poll IsConfigurationLoaded or subscribe to OnConfigurationLoaded. After that,
 * LoadLevel finds a level by id, writes hand-off keys to PlayerPrefs and loads the "Player" scene.
 * ReturnToMap reads those keys back, promotes a pending map step if one was stored, deletes the
 * temporary keys and reloads the origin scene. Per-level config and thumbnail URLs come either
 * from explicit fields on the level or from a root, the id and an extension joined by UrlJoin.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Only used when the local StreamingAssets file is missing, fails to load, fails to parse or
    /// has no levels array.
    /// </summary>
    [Header("Configuration")]
    [Tooltip("URL du JSON des niveaux (nouveau format)")]
    public string levelsConfigUrl = "https://assets.example/demo_assets/json/levels-config.json";
    
    
    /// <summary>
    /// Scene loaded by ReturnToMainMenu; if this is empty, that method logs an error and does
    /// nothing.
    /// </summary>
    [Header("Scenes")]
[SerializeField] private string mainMenuSceneName = "menu";

    [Header("Debug")]
    public bool debugMode = false;

    /// <summary>
    /// These defaults hold until a config is applied. They are then replaced by whatever the parsed
    /// config holds, which can be null if the JSON omits the key.
    /// </summary>
    private string gameTitle = "UJSA / Jeux";
    private string gameVersion = "1.0.0";
    /// <summary>
    /// After loading, this is the same list object as levelsConfig.levels, not a copy. Changes made
    /// to LevelData objects obtained through GetAllLevels or GetLevel, such as isEnabled, are
    /// therefore seen by LoadLevel.
    /// </summary>
    private List<LevelData> levels = new List<LevelData>();
    private LevelsConfig levelsConfig;
    /// <summary>
    /// Prevents overlapping loads. Readiness for callers is judged by IsConfigurationLoaded, not by
    /// configurationLoaded alone.
    /// </summary>
    private bool isLoadingConfiguration = false;
    private bool configurationLoaded = false;

    // Event appelé quand la configuration est chargée
    public System.Action OnConfigurationLoaded;

    // Singleton pattern
    public static LevelManager Instance { get; private set; }

    /// <summary>
    /// The first instance becomes Instance and survives scene loads; any later instance destroys
    /// its own GameObject.
    /// </summary>
    void Awake()
    {
        // Singleton
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Loading starts here rather than in Awake, after the delay inside the coroutine.
        StartCoroutine(LoadLevelsConfiguration());
    }

    /// <summary>
    /// Recharge la configuration des niveaux
    /// </summary>
    public void ReloadConfiguration(bool forceReload = false)
    {
        // Without forceReload, a reload happens only while the config is not ready.
        if (forceReload || !IsConfigurationLoaded())
        {
            // Clearing the flag makes IsConfigurationLoaded return false during the reload, so
            // LevelCard waits instead of launching.
            configurationLoaded = false;
            StartCoroutine(LoadLevelsConfiguration());
        }
    }
    
    public void ReturnToMainMenu()
{
    if (string.IsNullOrEmpty(mainMenuSceneName))
    {
        Debug.LogError("[LevelManager] mainMenuSceneName n'est pas défini.");
        return;
    }

    UnityEngine.SceneManagement.SceneManager.LoadScene(mainMenuSceneName);
}

    /// <summary>
    /// Charge la configuration des niveaux depuis l'URL
    /// </summary>
    private IEnumerator LoadLevelsConfiguration()
    {
        // A second concurrent call exits at once and leaves the running load to set the flags.
        if (isLoadingConfiguration)
        {
            DebugLogger.LogWarning("Configuration déjà en cours de chargement", "LevelManager");
            yield break;
        }

        // Reset on both exit paths: the early break after a local success and the last line of the
        // method.
        isLoadingConfiguration = true;

        // Délai pour s'assurer que tous les autres scripts sont initialisés
        yield return new WaitForSeconds(0.5f);

        // ✨ VÉRIFIER D'ABORD LE FICHIER JSON LOCAL (priorité)
        string localFilePath = System.IO.Path.Combine(Application.streamingAssetsPath, "json", "levels-config.json");
        string localFileUrl = "file:///" + localFilePath.Replace("\\", "/");

        // File.Exists checks the file system, so if the StreamingAssets path is not a plain file
        // on disk, this branch is skipped and the remote URL is used.
        if (System.IO.File.Exists(localFilePath))
        {
            DebugLogger.LogInfo($"Chargement depuis fichier local: {localFileUrl}", "LevelManager");

            using (UnityWebRequest localWww = UnityWebRequest.Get(localFileUrl))
            {
                yield return localWww.SendWebRequest();

                if (localWww.result == UnityWebRequest.Result.Success)
                {
                    string jsonText = localWww.downloadHandler.text;
                    DebugLogger.LogInfo("Configuration chargée depuis fichier local avec succès", "LevelManager");

                    try
                    {
                        // Parser le JSON
                        levelsConfig = JsonUtility.FromJson<LevelsConfig>(jsonText);

                        // A local JSON that parses but has no levels array falls through to the
                        // remote URL, not to the built-in fallback.
                        if (levelsConfig != null && levelsConfig.levels != null)
                        {
                            // Copier les données pour compatibilité
                            levels = levelsConfig.levels;
                            gameTitle = levelsConfig.gameTitle;
                            gameVersion = levelsConfig.gameVersion;

                            DebugLogger.LogInfo($"{levelsConfig.levels.Count} niveaux chargés depuis fichier local", "LevelManager");
                            // Set before the event fires, so handlers already see
                            // IsConfigurationLoaded as true (if the list is non-empty).
                            configurationLoaded = true;

                            if (debugMode)
                            {
                                LogAllLevels();
                            }

                            OnConfigurationLoaded?.Invoke();
                            isLoadingConfiguration = false;
                            // Skips the remote request entirely, which is why
                            // isLoadingConfiguration is reset just above.
                            yield break; // ✅ SUCCÈS
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A parse exception on the local file also falls through to the remote
                        // URL.
                        DebugLogger.LogError($"Erreur parsing JSON local: {e.Message}", "LevelManager");
                    }
                }
                else
                {
                    DebugLogger.LogWarning($"Erreur chargement fichier local: {localWww.error}, fallback vers URL distante", "LevelManager");
                }
            }
        }
        else
        {
            DebugLogger.LogInfo($"Fichier local introuvable: {localFilePath}, utilisation URL distante", "LevelManager");
        }

        // ✨ FALLBACK : URL DISTANTE
        DebugLogger.LogInfo($"Chargement depuis URL distante: {levelsConfigUrl}", "LevelManager");

        using (UnityWebRequest www = UnityWebRequest.Get(levelsConfigUrl))
        {
            // Asks servers and intermediate caches for a fresh copy, so edits to the remote JSON
            // show up on the next launch.
            www.SetRequestHeader("Cache-Control", "no-cache");
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                string jsonText = www.downloadHandler.text;
                DebugLogger.LogInfo("Configuration chargée avec succès", "LevelManager");

                try
                {
                    // Parser le JSON
                    levelsConfig = JsonUtility.FromJson<LevelsConfig>(jsonText);

                    // Any remote failure (missing levels, exception or HTTP error) ends in
                    // CreateFallbackConfig. configurationLoaded is therefore true after every
                    // completed run, but an empty levels list still keeps IsConfigurationLoaded
                    // false.
                    if (levelsConfig != null && levelsConfig.levels != null)
                    {
                        // Copier les données pour compatibilité
                        levels = levelsConfig.levels;
                        gameTitle = levelsConfig.gameTitle;
                        gameVersion = levelsConfig.gameVersion;

                        DebugLogger.LogInfo($"{levelsConfig.levels.Count} niveaux chargés", "LevelManager");
                        DebugLogger.LogInfo($"Jeu: {gameTitle} v{gameVersion}", "LevelManager");
                        configurationLoaded = true;

                        if (debugMode)
                        {
                            LogAllLevels();
                        }

                        OnConfigurationLoaded?.Invoke();
                    }
                    else
                    {
                        DebugLogger.LogError("Structure JSON invalide", "LevelManager");
                        CreateFallbackConfig();
                    }
                }
                catch (System.Exception e)
                {
                    DebugLogger.LogError($"Erreur parsing JSON: {e.Message}", "LevelManager");
                    CreateFallbackConfig();
                }
            }
            else
            {
                DebugLogger.LogError($"Erreur chargement config niveaux : {www.error}", "LevelManager");
                CreateFallbackConfig();
            }
        }

        isLoadingConfiguration = false;
    }

    /// <summary>
    /// Crée une configuration de fallback en cas d'erreur
    /// </summary>
    private void CreateFallbackConfig()
{
    // Built-in config with a single enabled shooting level. Its roots and extensions feed
    // GetLevelConfigUrl and GetLevelThumbnailUrl like a downloaded config. dialogueConfig is left
    // null here.
    levelsConfig = new LevelsConfig
    {
        gameTitle = "UJSA / Jeux",
        gameVersion = "1.0.0",
        urlRootJson = "https://assets.example/demo_assets/json/",
        urlRootThumbnails = "https://assets.example/demo_assets/thumbnails/",
        extensionJson = ".json",
        extensionThumbnails = ".jpg",
        levels = new List<LevelData>
        {
            new LevelData
            {
                // Combined with urlRootJson and extensionJson, this id gives the level's config
                // URL, e.g. root + "quete01_shooting_smouth" + ".json".
                id = "quete01_shooting_smouth",
                title = "Demo Shooting (Fallback)",
                type = "shooting",
                questId = "quete01",
                isEnabled = true
            }
        }
    };

    levels = levelsConfig.levels;
    gameTitle = levelsConfig.gameTitle;
    gameVersion = levelsConfig.gameVersion;
    configurationLoaded = true;

    DebugLogger.LogWarning("Configuration de fallback créée.", "LevelManager");
    // Listeners are notified for the fallback too; only the warning above and the "(Fallback)"
    // title mark it as such.
    OnConfigurationLoaded?.Invoke();
}

    /// <summary>
    /// Lance un niveau par son ID
    /// </summary>
    public void LoadLevel(string levelId)
{
    // LevelCard checks readiness before calling, but any other caller is stopped here.
    if (!IsConfigurationLoaded())
    {
        DebugLogger.LogError("Configuration non chargée !", "LevelManager");
        return;
    }

    // Matches the exact, case-sensitive id; if ids repeat, the first entry in the list wins.
    LevelData level = levels.Find(l => l.id == levelId);
    if (level == null)
    {
        DebugLogger.LogError($"Niveau '{levelId}' introuvable !", "LevelManager");
        return;
    }

    // Disabled levels are refused here even if a caller's button let the click through.
    if (!level.isEnabled)
    {
        DebugLogger.LogWarning($"Niveau '{levelId}' est désactivé !", "LevelManager");
        return;
    }

    DebugLogger.LogInfo($"Lancement niveau: {level.title} ({level.type})", "LevelManager");
    
    // ✨ UTILISER LA MÊME MÉTHODE pour tous les types
    LaunchLevelWithMultiScene(level);
}

    /// <summary>
    /// Méthode due au multiScène pour lancer les niveaux.
    /// </summary>
    private void LaunchLevelWithMultiScene(LevelData level)
{
    // PlayerPrefs carries these values across the scene load. ReturnToMap later reads
    // ReturnToScene, CurrentMapId and CurrentLevelId, and deletes GameConfigUrl, GamePhase and
    // ReturnToScene.
    string configUrl = GetLevelConfigUrl(level);
    
    // ✨ Sauvegarder la scène d'origine
    string originScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    PlayerPrefs.SetString("ReturnToScene", originScene);
    
    DebugLogger.LogInfo($"Scène d'origine: {originScene}", "LevelManager");
    
    // Stocker les données temporaires
    PlayerPrefs.SetString("CurrentLevelId", level.id);
    PlayerPrefs.SetString("CurrentLevelType", level.type);
    PlayerPrefs.SetString("GameConfigUrl", configUrl);
    PlayerPrefs.SetString("GamePhase", "Before");
    
    // ✨ S'assurer qu'on reviendra à la bonne map
    if (originScene.ToLower() == "map")
    {
        // Map id precedence is the level's returnToMapId, then GeneralConfigManager's default,
        // then the literal. The scene-name comparison above is case-insensitive, so "Map" also
        // matches.
        string targetMapId = !string.IsNullOrEmpty(level.returnToMapId) ? 
            level.returnToMapId : 
            (GeneralConfigManager.Instance != null ? 
                GeneralConfigManager.Instance.GetDefaultMapId() : 
                "map-Q2");
        PlayerPrefs.SetString("CurrentMapId", targetMapId);
        DebugLogger.LogInfo($"Map retour: {targetMapId}", "LevelManager");
    }
    
    // Flushes the keys to storage before the scene change.
    PlayerPrefs.Save();
    
    // Debug
    DebugLogger.LogInfo($"Niveau: {level.title} ({level.type})", "LevelManager");
    DebugLogger.LogInfo($"Config URL: {configUrl}", "LevelManager");
    
    if (debugMode)
    {
        DebugLogger.Log($"Phase: Before", "LevelManager");
        DebugLogger.Log($"Transition vers scène Player...", "LevelManager");
    }
    
    // Loaded by name, so "Player" must be in the build's scene list for Unity to load it.
    UnityEngine.SceneManagement.SceneManager.LoadScene("Player");
}

    /// <summary>
    /// Vérifie les prérequis de déverrouillage
    /// </summary>
    private bool CheckUnlockRequirements(LevelData level)
    {
        // Tous les niveaux débloqués sont accessibles
        return true;
    }

    /// <summary>
    /// Retourne la liste des niveaux disponibles
    /// </summary>
    public List<LevelData> GetAllLevels()
    {
        // Returns the live list; the empty list is only built when levels is null.
        return levels ?? new List<LevelData>();
    }

    /// <summary>
    /// Retourne les informations du niveau par son ID
    /// </summary>
    public LevelData GetLevel(string levelId)
    {
        // Returns null when the id is not found or the list is null.
        return levels?.Find(l => l.id == levelId);
    }

    /// <summary>
    /// Retourne le titre du jeu
    /// </summary>
    public string GetGameTitle()
    {
        return gameTitle;
    }

    /// <summary>
    /// Retourne la version du jeu
    /// </summary>
    public string GetGameVersion()
    {
        return gameVersion;
    }

    /// <summary>
    /// Vérifie si la configuration est prête
    /// </summary>
    public bool IsConfigurationLoaded()
    {
        // All three conditions are needed: for example, configurationLoaded true with 0 levels
        // returns false, so LevelCard's wait runs to its timeout.
        return configurationLoaded && levels != null && levels.Count > 0;
    }

    /// <summary>
    /// Construit l'URL de config JSON pour un niveau
    /// </summary>
    public string GetLevelConfigUrl(LevelData level)
{
    // ✅ 1. Priorité à l'URL explicite si fournie
    if (!string.IsNullOrEmpty(level.configUrl))
    {
        DebugLogger.Log($"URL config (explicite) pour {level.id}: {level.configUrl}", "LevelManager");
        // An explicit URL is returned as-is, with no STREAMING_ASSETS conversion.
        return level.configUrl;
    }
    
    // ✅ 2. Construction automatique
    string constructedUrl = UrlJoin(levelsConfig?.urlRootJson, level.id + (levelsConfig?.extensionJson));
    
    // ✨ GESTION SPÉCIALE DU STREAMING ASSETS
    if (constructedUrl.StartsWith("STREAMING_ASSETS/"))
    {
        // Example: root "STREAMING_ASSETS/levels/", id "lvl1" and ".json" give
        // "STREAMING_ASSETS/levels/lvl1.json". That leaves "levels/lvl1.json", which is then
        // joined to streamingAssetsPath.
        string relativePath = constructedUrl.Substring("STREAMING_ASSETS/".Length);
        string fullPath = System.IO.Path.Combine(Application.streamingAssetsPath, relativePath);
        
        // Convertir le chemin pour l'URL Unity
        fullPath = fullPath.Replace("\\", "/");
        constructedUrl = fullPath.Contains("://") ? fullPath : "file:///" + fullPath; // Sur Android, le chemin est déjà une URL
        
        DebugLogger.Log($"URL config (convertie) pour {level.id}: {constructedUrl}", "LevelManager");
    }
    else
    {
        // When levelsConfig is null, both root and extension are null, so the result is the bare
        // level id.
        DebugLogger.Log($"URL config (construite) pour {level.id}: {constructedUrl}", "LevelManager");
    }
    
    return constructedUrl;
}
   /// <summary>
/// Construit l'URL de thumbnail pour un niveau
/// </summary>
public string GetLevelThumbnailUrl(LevelData level)
{
    // ✅ 1. Priorité à l'URL explicite si fournie
    if (!string.IsNullOrEmpty(level.thumbnailUrl))
    {
        DebugLogger.Log($"URL thumbnail (explicite) pour {level.id}: {level.thumbnailUrl}", "LevelManager");
        // LevelCard downloads whatever is returned here; an empty result makes it skip the
        // download.
        return level.thumbnailUrl;
    }
    
    // ✅ 2. Construction automatique
    string constructedUrl = UrlJoin(levelsConfig?.urlRootThumbnails, level.id + (levelsConfig?.extensionThumbnails));
    // With no loaded config, this also reduces to the bare level id.
    DebugLogger.Log($"URL thumbnail (construite) pour {level.id}: {constructedUrl}", "LevelManager");
    return constructedUrl;
}

    /// <summary>
    /// Joint des URLs proprement
    /// </summary>
    public static string UrlJoin(string root, string tail)
    {
        // Examples: ("a/", "/b") gives "a/b"; ("a", "b") gives "a/b"; (null, "b") gives "b"; ("a",
        // null) gives "a". Only one leading slash is trimmed, so ("a/", "//b") gives "a//b".
        if (string.IsNullOrEmpty(root)) return tail ?? "";
        if (string.IsNullOrEmpty(tail)) return root ?? "";
        
        if (!root.EndsWith("/")) root += "/";
        if (tail.StartsWith("/")) tail = tail.Substring(1);
        
        return root + tail;
    }

    /// <summary>
    /// Affiche tous les niveaux dans les logs (debug)
    /// </summary>
    private void LogAllLevels()
    {
        DebugLogger.Log("=== TOUS LES NIVEAUX ===", "LevelManager");

        foreach (LevelData level in levels)
        {
            // Each URL builder logs its own result, so these calls print every level's config and
            // thumbnail URL.
            string configUrl = GetLevelConfigUrl(level);
            string thumbUrl = GetLevelThumbnailUrl(level);
            DebugLogger.Log($"[{level.id}] {level.title} - Type:{level.type} - Quête:{level.questId} - Enabled:{level.isEnabled}", "LevelManager");
        }

        DebugLogger.Log("========================", "LevelManager");
    }
    
    public void ReturnToMap()
{
    // Falls back to "menu" when no origin scene was stored.
    string returnScene = PlayerPrefs.GetString("ReturnToScene", "menu");
    
    DebugLogger.LogInfo($"Retour à la scène: {returnScene}", "LevelManager");
    
    // ✨ Gérer le retour des steps selon la scène d'origine
    if (returnScene.ToLower() == "map")
    {
        // Map id precedence is the stored CurrentMapId, then the current level's returnToMapId,
        // then GeneralConfigManager's default, then the literal.
        string mapId = PlayerPrefs.GetString("CurrentMapId", "");
        
        DebugLogger.LogInfo($"ReturnToMap - CurrentMapId récupéré: '{mapId}'", "LevelManager");
        
        // ✅ Récupérer le mapId depuis le niveau actuel
        if (string.IsNullOrEmpty(mapId))
        {
            string levelId = PlayerPrefs.GetString("CurrentLevelId", "");
            LevelData currentLevel = GetLevel(levelId);
            
            if (currentLevel != null && !string.IsNullOrEmpty(currentLevel.returnToMapId))
            {
                mapId = currentLevel.returnToMapId;
                DebugLogger.LogInfo($"ReturnToMap - mapId depuis currentLevel: '{mapId}'", "LevelManager");
            }
        }
        
        // ✨ Fallback : utiliser la valeur par défaut de GeneralConfigManager
        if (string.IsNullOrEmpty(mapId))
        {
            mapId = GeneralConfigManager.Instance != null ? 
                GeneralConfigManager.Instance.GetDefaultMapId() : 
                "map-Q0";
            DebugLogger.LogWarning($"ReturnToMap - Aucun mapId trouvé, utilisation du défaut: '{mapId}'", "LevelManager");
        }
        
        // Written back so the key holds the resolved id even when it came from a fallback.
        PlayerPrefs.SetString("CurrentMapId", mapId);
        
        // ✨ Chercher le NextStepId pour cette map
        string nextStepId = PlayerPrefs.GetString($"NextStepId_{mapId}", "");
        DebugLogger.LogInfo($"ReturnToMap - mapId: {mapId}, nextStepId trouvé: '{nextStepId}'", "LevelManager");
        
        if (!string.IsNullOrEmpty(nextStepId))
        {
            // A pending step is promoted and then deleted, so a second return does not advance
            // again; e.g. NextStepId_m1 = "s3" becomes CurrentStepId_m1 = "s3".
            PlayerPrefs.SetString($"CurrentStepId_{mapId}", nextStepId);
            PlayerPrefs.DeleteKey($"NextStepId_{mapId}");
            DebugLogger.LogInfo($"Passage au step: {nextStepId}", "LevelManager");
        }
        else
        {
            DebugLogger.LogWarning($"Aucun NextStepId trouvé pour {mapId} - restera sur le step actuel", "LevelManager");
        }
    }
    else
    {
        DebugLogger.LogInfo($"Retour au {returnScene} - pas de gestion de steps", "LevelManager");
    }
    
    // Nettoyer les PlayerPrefs temporaires
    PlayerPrefs.DeleteKey("GameConfigUrl");
    // CurrentLevelId, CurrentLevelType and CurrentMapId are kept; only the hand-off keys are
    // removed.
    PlayerPrefs.DeleteKey("GamePhase");
    PlayerPrefs.DeleteKey("ReturnToScene");
    PlayerPrefs.Save();
    
    // returnScene was read before its key was deleted, so the deletion does not affect this load.
    UnityEngine.SceneManagement.SceneManager.LoadScene(returnScene);
}

    /// <summary>
    /// Retourne la configuration des dialogues
    /// </summary>
    public DialogueConfig GetDialogueConfig()
    {
        // Null until a config is loaded, and also null under the built-in fallback.
        return levelsConfig?.dialogueConfig;
    }
}

// Classes de compatibilité et définitions
[System.Serializable]
public class LevelsConfig
{
    /// <summary>
    /// Shape of the JSON read by JsonUtility; field names must match the JSON keys exactly.
    /// </summary>
    public string gameTitle;
    public string gameVersion;
    public string urlRootJson;
    public string urlRootThumbnails;
    /// <summary>
    /// Appended directly after the level id when URLs are built, so it must include the dot.
    /// </summary>
    public string extensionJson = ".json";
    public string extensionThumbnails = ".jpg";
    public DialogueConfig dialogueConfig;
    /// <summary>
    /// If this is missing, the load is treated as failed.
    /// </summary>
    public List<LevelData> levels;
}

/// <summary>
/// Has no fields, so nothing from the JSON is stored in it.
/// </summary>
[System.Serializable]
public class DialogueConfig
{
}

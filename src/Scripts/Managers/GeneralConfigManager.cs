using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

/// <summary>
/// Configuration générale du jeu : map par défaut et racines des URLs (maps, fonds, décors).
/// Chargée depuis StreamingAssets/json/general-config.json, valeurs par défaut en cas d'échec.
/// </summary>
public class GeneralConfigManager : MonoBehaviour
{
    private const string StreamingAssetsPrefix = "STREAMING_ASSETS/";

    private GeneralConfig config = new GeneralConfig();
    private bool configLoaded = false;

    // Singleton pattern
    public static GeneralConfigManager Instance { get; private set; }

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
        StartCoroutine(LoadGeneralConfig());
    }

    /// <summary>
    /// Charge general-config.json ; en cas d'erreur, garde les valeurs par défaut
    /// </summary>
    private IEnumerator LoadGeneralConfig()
    {
        string url = ResolveUrl(StreamingAssetsPrefix + "json/general-config.json");
        Debug.Log($"[GeneralConfigManager] Chargement config générale: {url}");

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    config = JsonUtility.FromJson<GeneralConfig>(www.downloadHandler.text) ?? new GeneralConfig();
                    Debug.Log($"[GeneralConfigManager] Configuration chargée (map par défaut: {config.defaultMapId})");
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"[GeneralConfigManager] Erreur parsing config générale: {e.Message}, valeurs par défaut utilisées");
                    config = new GeneralConfig();
                }
            }
            else
            {
                Debug.LogError($"[GeneralConfigManager] Erreur chargement config générale: {www.error}, valeurs par défaut utilisées");
            }
        }

        configLoaded = true;
    }

    /// <summary>
    /// Indique si la configuration est prête (chargée ou remplacée par les valeurs par défaut)
    /// </summary>
    public bool IsConfigLoaded()
    {
        return configLoaded;
    }

    /// <summary>
    /// Retourne l'ID de la map par défaut
    /// </summary>
    public string GetDefaultMapId()
    {
        return config.defaultMapId;
    }

    /// <summary>
    /// Construit l'URL d'un fichier de configuration de map
    /// </summary>
    public string GetMapConfigUrl(string fileName)
    {
        return LevelManager.UrlJoin(config.urlRootMaps, fileName);
    }

    /// <summary>
    /// Construit l'URL d'une image de fond
    /// </summary>
    public string GetBackgroundImageUrl(string url)
    {
        return GetImageUrl(config.urlRootBackgrounds, url);
    }

    /// <summary>
    /// Construit l'URL d'une image de décor
    /// </summary>
    public string GetDecoratorImageUrl(string url)
    {
        return GetImageUrl(config.urlRootDecorators, url);
    }

    /// <summary>
    /// URL absolue telle quelle, sinon racine + chemin relatif
    /// </summary>
    private string GetImageUrl(string root, string url)
    {
        bool isAbsolute = !string.IsNullOrEmpty(url) && url.Contains("://");
        return ResolveUrl(isAbsolute ? url : LevelManager.UrlJoin(root, url));
    }

    /// <summary>
    /// Convertit une URL STREAMING_ASSETS/... en URL de fichier locale ; les autres restent telles quelles
    /// </summary>
    public static string ResolveUrl(string url)
    {
        if (string.IsNullOrEmpty(url) || !url.StartsWith(StreamingAssetsPrefix))
        {
            return url;
        }

        string relativePath = url.Substring(StreamingAssetsPrefix.Length);
        string fullPath = System.IO.Path.Combine(Application.streamingAssetsPath, relativePath);
        return fullPath.Contains("://") ? fullPath : "file:///" + fullPath.Replace("\\", "/"); // Sur Android, le chemin est déjà une URL
    }
}

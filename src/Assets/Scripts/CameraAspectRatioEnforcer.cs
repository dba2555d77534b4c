using UnityEngine;

/// <summary>
/// Force la caméra à rendre en 16:9 même si la résolution est différente.
/// Ajoute des bandes noires (pillarbox/letterbox) si nécessaire.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraAspectRatioEnforcer : MonoBehaviour
{
    [Header("Aspect Ratio Cible")]
    [Tooltip("Largeur du ratio cible (ex: 16 pour 16:9)")]
    public float targetAspectWidth = 16f;
    
    [Tooltip("Hauteur du ratio cible (ex: 9 pour 16:9)")]
    public float targetAspectHeight = 9f;

    [Header("Letterbox Style")]
    [Tooltip("Couleur des bandes (noir par défaut)")]
    public Color letterboxColor = Color.black;
    
    [Header("Debug")]
    public bool showDebugLogs = true;

    private Camera cam;
    private float targetAspect;
    private float currentAspect;

    /// <summary>
    /// targetAspect is computed only here, so editing the width or height fields at runtime changes
    /// nothing. A height of 0 makes it infinite or NaN through float division.
    /// </summary>
    void Awake()
    {
        cam = GetComponent<Camera>();
        
        // Calculer le ratio cible (16:9 = 1.777...)
        targetAspect = targetAspectWidth / targetAspectHeight;
        
        if (showDebugLogs)
        {
            Debug.Log($"[AspectRatio] 🎥 Ratio cible: {targetAspectWidth}:{targetAspectHeight} = {targetAspect:F3}");
        }
        
        ApplyAspectRatio();
    }

    /// <summary>
    /// This runs ApplyAspectRatio a second time. The bands built in Awake are found by name and
    /// replaced.
    /// </summary>
    void Start()
    {
        // Appliquer après Awake pour être sûr que Screen est initialisé
        ApplyAspectRatio();
    }

    /// <summary>
    /// The viewport is rebuilt only when the ratio moves more than 0.01 from the last applied one.
    /// Smaller changes keep the old viewport and bands.
    /// </summary>
    void Update()
    {
        // Vérifier si la résolution a changé (rare, mais possible sur certaines plateformes)
        if (Mathf.Abs((float)Screen.width / Screen.height - currentAspect) > 0.01f)
        {
            if (showDebugLogs)
            {
                Debug.Log($"[AspectRatio] 🔄 Changement de résolution détecté: {Screen.width}x{Screen.height}");
            }
            ApplyAspectRatio();
        }
    }

    /// <summary>
    /// Applique la correction de ratio en ajustant le viewport de la caméra.
    /// </summary>
    void ApplyAspectRatio()
    {
        currentAspect = (float)Screen.width / Screen.height;
        
        if (showDebugLogs)
        {
            Debug.Log($"[AspectRatio] Écran: {Screen.width}x{Screen.height}, Ratio: {currentAspect:F3}");
            Debug.Log($"[AspectRatio] Cible: {targetAspect:F3}");
        }

        // Calculer le rectangle du viewport
        if (Mathf.Approximately(currentAspect, targetAspect))
        {
            // Ratio parfait, pas besoin de correction
            cam.rect = new Rect(0f, 0f, 1f, 1f);
            
            if (showDebugLogs)
            {
                Debug.Log("[AspectRatio] ✅ Ratio parfait, pas de bandes");
            }
        }
        else if (currentAspect > targetAspect)
        {
            // Écran trop large → Pillarbox (bandes verticales sur les côtés)
            float scaleFactor = targetAspect / currentAspect;
            // Example: 2560x1080 gives 2.370 against 1.778, so scaleFactor is 0.75 and xInset is
            // 0.125. The viewport then spans x 0.125 to 0.875.
            float xInset = (1f - scaleFactor) / 2f;
            
            cam.rect = new Rect(xInset, 0f, 1f - (xInset * 2f), 1f);
            
            if (showDebugLogs)
            {
                // The percentage is the total of both bands, and each side gets half of it.
                Debug.Log($"[AspectRatio] 📐 Pillarboxes (barres verticales), inset: {(1f - scaleFactor) * 100:F1}%");
            }
        }
        else
        {
            // Écran trop haut → Letterbox (bandes horizontales en haut/bas)
            float scaleFactor = currentAspect / targetAspect;
            // Example: 1920x1200 gives 1.6 against 1.778, so scaleFactor is 0.9 and yInset is
            // 0.05. The viewport then spans y 0.05 to 0.95.
            float yInset = (1f - scaleFactor) / 2f;
            
            cam.rect = new Rect(0f, yInset, 1f, 1f - (yInset * 2f));
            
            if (showDebugLogs)
            {
                Debug.Log($"[AspectRatio] 📐 Letterboxes (barres horizontales), inset: {(1f - scaleFactor) * 100:F1}%");
            }
        }

        // Créer les bandes visuelles noires
        CreateLetterboxBands();
    }

    /// <summary>
    /// Crée les bandes noires pour masquer les zones non rendues par la caméra.
    /// </summary>
    void CreateLetterboxBands()
    {
        // Supprimer les anciennes bandes si elles existent
        GameObject oldBands = GameObject.Find("LetterboxBands");
        // Find only sees active objects and matches by name alone, so it can pick up any object
        // named LetterboxBands. Destroy is deferred to the end of the frame, so old and new bands
        // coexist until then.
        if (oldBands != null)
        {
            Destroy(oldBands);
        }

        // Si le viewport fait toute la taille, pas de bandes nécessaires
        if (Mathf.Approximately(cam.rect.x, 0f) && 
            Mathf.Approximately(cam.rect.y, 0f) && 
            Mathf.Approximately(cam.rect.width, 1f) && 
            Mathf.Approximately(cam.rect.height, 1f))
        {
            // The old bands are already destroyed by this point, so returning to a full viewport
            // removes them.
            return; // Pas de bandes nécessaires
        }

        // Créer un conteneur pour les bandes
        GameObject bandsContainer = new GameObject("LetterboxBands");
        Canvas bandsCanvas = bandsContainer.AddComponent<Canvas>();
        bandsCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // The bands draw below overlay canvases that have a higher sorting order.
        bandsCanvas.sortingOrder = -1000;
        
        UnityEngine.UI.CanvasScaler scaler = bandsContainer.AddComponent<UnityEngine.UI.CanvasScaler>();
        scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // The scaler sets the canvas scaleFactor, which CreateBand divides by to turn screen
        // pixels into canvas units.
        scaler.referenceResolution = new Vector2(1920, 1080);
        // This raycaster is what lets the bands' raycastTarget swallow clicks.
        bandsContainer.AddComponent<UnityEngine.UI.GraphicRaycaster>();

        // Créer les bandes horizontales (letterbox - haut et bas)
        if (cam.rect.y > 0.01f) // Letterbox (bandes horizontales)
        {
            CreateBand(bandsCanvas.transform, "TopBand", true, false);
        }
            
        if (cam.rect.y > 0.01f)
        {
            CreateBand(bandsCanvas.transform, "BottomBand", false, false);
        }

        // Créer les bandes verticales (pillarbox - gauche et droite)
        if (cam.rect.x > 0.01f) // Pillarbox (bandes verticales)
        {
            CreateBand(bandsCanvas.transform, "LeftBand", true, true);
        }

        if (cam.rect.x > 0.01f)
        {
            CreateBand(bandsCanvas.transform, "RightBand", false, true);
        }

        if (showDebugLogs)
        {
            Debug.Log("[AspectRatio] ✅ Bandes letterbox créées");
        }
    }

    /// <summary>
    /// Crée une bande noire (gauche/droite ou haut/bas).
    /// </summary>
    /// <param name="parent">Transform parent</param>
    /// <param name="name">Nom de la bande</param>
    /// <param name="isTopOrLeft">True pour gauche/haut, False pour droite/bas</param>
    /// <param name="isVertical">True pour bandes verticales (gauche/droite), False pour horizontales (haut/bas)</param>
    void CreateBand(Transform parent, string name, bool isTopOrLeft, bool isVertical = false)
    {
        GameObject bandObj = new GameObject(name);
        bandObj.transform.SetParent(parent, false);

        RectTransform rect = bandObj.AddComponent<RectTransform>();
        
        if (isVertical)
        {
            // Bandes verticales (pillarbox - gauche et droite)
            float bandWidth = cam.rect.x * Screen.width / parent.GetComponent<Canvas>().scaleFactor; // Largeur de chaque bande, pixels écran → unités du Canvas
            
            if (isTopOrLeft) // Gauche
            {
                rect.anchorMin = new Vector2(0, 0);
                rect.anchorMax = new Vector2(0, 1);
                rect.pivot = new Vector2(0, 0.5f);
                rect.anchoredPosition = Vector2.zero;
                // A sizeDelta height of 0, with anchors running from 0 to 1, makes the band
                // exactly as tall as the canvas.
                rect.sizeDelta = new Vector2(bandWidth, 0); // Largeur en unités du Canvas, hauteur remplit l'écran
            }
            else // Droite
            {
                rect.anchorMin = new Vector2(1, 0);
                rect.anchorMax = new Vector2(1, 1);
                rect.pivot = new Vector2(1, 0.5f);
                rect.anchoredPosition = Vector2.zero;
                rect.sizeDelta = new Vector2(bandWidth, 0); // Largeur en unités du Canvas, hauteur remplit l'écran
            }
        }
        else
        {
            // Bandes horizontales (letterbox - haut et bas)
            float bandHeight = cam.rect.y * Screen.height / parent.GetComponent<Canvas>().scaleFactor; // Hauteur de chaque bande, pixels écran → unités du Canvas
            
            if (isTopOrLeft) // Haut
            {
                rect.anchorMin = new Vector2(0, 1);
                rect.anchorMax = new Vector2(1, 1);
                rect.pivot = new Vector2(0.5f, 1);
                rect.anchoredPosition = Vector2.zero;
                rect.sizeDelta = new Vector2(0, bandHeight);
            }
            else // Bas
            {
                rect.anchorMin = new Vector2(0, 0);
                rect.anchorMax = new Vector2(1, 0);
                rect.pivot = new Vector2(0.5f, 0);
                rect.anchoredPosition = Vector2.zero;
                rect.sizeDelta = new Vector2(0, bandHeight);
            }
        }

        // Ajouter l'image noire
        UnityEngine.UI.Image bandImage = bandObj.AddComponent<UnityEngine.UI.Image>();
        bandImage.color = letterboxColor;
        bandImage.raycastTarget = true; // Bloquer les clics sur les bandes
    }

    /// <summary>
    /// Applique la couleur des bandes au fond de la caméra avant le rendu.
    /// </summary>
    void OnPreCull()
    {
        // The colour is reapplied before every cull, so any backgroundColor set elsewhere on this
        // camera is overwritten.
        cam.backgroundColor = letterboxColor;
    }
}

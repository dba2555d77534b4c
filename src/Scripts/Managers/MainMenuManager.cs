using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Gestionnaire du menu principal.
/// - Utilisation d'un GridLayoutGroup pour disposer les cartes
/// - Calcul explicite de la hauteur du content à partir du nombre d'éléments
/// </summary>
public class MainMenuManager : MonoBehaviour{
    [Header("UI References")]
    public TextMeshProUGUI titleText;
    
    [Tooltip("Viewport du ScrollRect (enfant direct de l'objet Scroll View)")]
    public RectTransform viewport;
    [Tooltip("Transform/RectTransform qui contient les cartes (Content du ScrollRect)")]
    public RectTransform levelsContainer;
    [Tooltip("Prefab d'une carte de niveau")]
    public GameObject levelCardPrefab;
    [Tooltip("Scroll View (ScrollRect)")]
    public ScrollRect scrollRect;
    [Tooltip("Scrollbar verticale (optionnelle)")]
    public Scrollbar verticalScrollbar;

    [Header("Loading")]
    public GameObject loadingPanel;
    public TextMeshProUGUI loadingText;

    [Header("Layout (Grid)")]
    [SerializeField] private int columns = 3;
    [SerializeField] private Vector2 cellSize = new Vector2(300, 170);
    [SerializeField] private Vector2 spacing = new Vector2(30, 30);
    [SerializeField] private RectOffset padding;
    [SerializeField] private TextAnchor childAlignment = TextAnchor.UpperLeft;

    [Header("Filtres")]
    public TMP_Dropdown questFilter;
    public TMP_Dropdown typeFilter;
    public Toggle showOnlyUnlockedToggle;

    [Header("Debug")]
    public bool debugMode = false;
    
    // Données internes
    private readonly List<LevelCard> levelCards = new();
    private string currentQuestFilter = "";
    private string currentTypeFilter = "";
    private bool showOnlyUnlocked;

    // Références
    private GridLayoutGroup grid;

    #region Unity lifecycle

    void Awake()
    {
        // Fallback of 40 on each side; this object is shared with the grid and with the height
        // calculation, so both use the same values.
        if (padding == null) padding = new RectOffset(40, 40, 40, 40);

        if (levelsContainer == null)
        {
            DebugLogger.LogError("'levelsContainer' n'est pas assigné.", "MainMenu");
            return;
        }

        // Ajoute/initialise le GridLayoutGroup
        grid = levelsContainer.GetComponent<GridLayoutGroup>();
        if (grid == null) grid = levelsContainer.gameObject.AddComponent<GridLayoutGroup>();
        grid.cellSize = cellSize;
        grid.spacing = spacing;
        grid.padding = padding;
        grid.startCorner = GridLayoutGroup.Corner.UpperLeft;
        grid.startAxis = GridLayoutGroup.Axis.Horizontal;
        grid.childAlignment = childAlignment;
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = Mathf.Max(1, columns);

        // Ancre le content pour qu'il se développe vers le bas
        levelsContainer.anchorMin = new Vector2(0, 1);
        levelsContainer.anchorMax = new Vector2(1, 1);
        levelsContainer.pivot = new Vector2(0.5f, 1);
        levelsContainer.anchoredPosition = Vector2.zero;
    }

    void Start()
    {
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
            if (loadingText != null) loadingText.text = "Chargement des niveaux...";
        }
        
        SetupScrollRect();
        StartCoroutine(WaitForLevelManagerAndInitialize());
    }

    /// <summary>
    /// Configure le ScrollRect pour un fonctionnement optimal
    /// </summary>
    void SetupScrollRect()
    {
        if (scrollRect == null)
        {
            DebugLogger.LogError("ScrollRect non assigné.", "MainMenu");
            return;
        }

        // Connecte le content
        scrollRect.content = levelsContainer;
        
        // Connecte le viewport si disponible
        if (viewport != null)
            scrollRect.viewport = viewport;
        
        // Ajoute RectMask2D au viewport si manquant
        if (viewport != null && viewport.GetComponent<RectMask2D>() == null)
            viewport.gameObject.AddComponent<RectMask2D>();
        
        // Configuration standard
        scrollRect.horizontal = false;
        scrollRect.vertical = true;
        scrollRect.movementType = ScrollRect.MovementType.Clamped;
        scrollRect.inertia = true;
        scrollRect.scrollSensitivity = 25f;
        scrollRect.decelerationRate = 0.135f;
        
        // Scrollbar si présente
        if (verticalScrollbar != null)
        {
            scrollRect.verticalScrollbar = verticalScrollbar;
            // Because the content is always taller than the viewport, the auto-hidden scrollbar
            // normally stays visible.
            scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
        }
        
        DebugLogger.Log($"ScrollRect configuré - Viewport: {viewport?.name}", "MainMenu");
    }

    /// <summary>
    /// Attend le chargement complet de la configuration puis initialise le menu
    /// </summary>
    IEnumerator WaitForLevelManagerAndInitialize()
    {
        // Attend la configuration + un court délai
        while (LevelManager.Instance == null || !LevelManager.Instance.IsConfigurationLoaded())
            yield return new WaitForSeconds(0.1f);
        
        // Short extra delay after loading, before the menu is built.
        yield return new WaitForSeconds(0.2f);
        InitializeMenu();
    }

    /// <summary>
    /// Initialise l'ensemble du menu (titre, filtres, cartes)
    /// </summary>
    void InitializeMenu()
    {
        if (titleText != null)
            titleText.text = LevelManager.Instance.GetGameTitle();

        SetupFilters();
        GenerateLevelCards();
        StartCoroutine(UpdateLayoutWithDelay());
        
        if (loadingPanel != null) loadingPanel.SetActive(false);
        
        if (debugMode) DebugLogger.LogInfo("Initialisé.", "MainMenu");
    }

    IEnumerator UpdateLayoutWithDelay()
    {
        // Attends plusieurs frames pour laisser le layout se stabiliser
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        UpdateContentHeight();
        ScrollToTop();
        
        // Force le rebuild du layout
        LayoutRebuilder.ForceRebuildLayoutImmediate(levelsContainer);
        Canvas.ForceUpdateCanvases();
    }

    void SetupFilters()
    {
        // Filtre par quêtes
        if (questFilter != null)
        {
            questFilter.options.Clear();
            questFilter.options.Add(new TMP_Dropdown.OptionData("Toutes les quêtes"));
            
            var quests = new HashSet<string>();
            foreach (var level in LevelManager.Instance.GetAllLevels())
                if (!string.IsNullOrEmpty(level.questId)) quests.Add(level.questId);
            
            // The set removes duplicate quest ids; the option order follows the set's enumeration,
            // not the level order.
            foreach (var quest in quests)
                questFilter.options.Add(new TMP_Dropdown.OptionData(quest.ToUpper()));
            
            questFilter.onValueChanged.AddListener(OnQuestFilterChanged);
        }

        // Filtre par type
        if (typeFilter != null)
        {
            typeFilter.options.Clear();
            typeFilter.options.Add(new TMP_Dropdown.OptionData("Tous les types"));
            typeFilter.options.Add(new TMP_Dropdown.OptionData("Shooting"));
            typeFilter.options.Add(new TMP_Dropdown.OptionData("Calculator"));
            typeFilter.onValueChanged.AddListener(OnTypeFilterChanged);
        }

        // Toggle niveaux débloqués
        if (showOnlyUnlockedToggle != null)
            showOnlyUnlockedToggle.onValueChanged.AddListener(OnUnlockedToggleChanged);
    }

    // --- Callbacks filtres (idéalement relier aux UnityEvent dans l'inspector)
    void OnQuestFilterChanged(int index) { currentQuestFilter = index == 0 ? "" : questFilter.options[index].text.ToLower(); Regenerate(); }
    void OnTypeFilterChanged(int index)
    {
        // Indices must follow the option order built in SetupFilters; any other index keeps the
        // previous filter.
        switch (index)
        {
            case 0: currentTypeFilter = ""; break;
            case 1: currentTypeFilter = "shooting"; break;
            case 2: currentTypeFilter = "calculator"; break;
        }
        Regenerate();
    }
    void OnUnlockedToggleChanged(bool value) { showOnlyUnlocked = value; Regenerate(); }

    void Regenerate() { GenerateLevelCards(); StartCoroutine(UpdateLayoutWithDelay()); }
    #endregion

    #region Cards generation

    /// <summary>
    /// Supprime les cartes existantes et en instancie de nouvelles pour les niveaux filtrés
    /// </summary>
    void GenerateLevelCards()
    {
        // Cleared before the reference check, so old cards disappear even when no new ones can be
        // created.
        ClearLevelCards();

        if (levelsContainer == null || levelCardPrefab == null)
        {
            DebugLogger.LogError("Références manquantes (levelsContainer / levelCardPrefab).", "MainMenu");
            return;
        }

        var filteredLevels = GetFilteredLevels();
        foreach (var level in filteredLevels)
        {
            var cardGO = Instantiate(levelCardPrefab, levelsContainer);
            // Applique la taille de cellule si le prefab a un RectTransform
            var rt = cardGO.GetComponent<RectTransform>();
            // The card is set to the cell size so its own size matches the grid cell.
            if (rt != null) rt.sizeDelta = cellSize;

            var card = cardGO.GetComponent<LevelCard>();
            // Prefabs without a LevelCard still get one, so every entry in levelCards can be
            // initialized.
            if (card == null) card = cardGO.AddComponent<LevelCard>();
            card.Initialize(level);
            levelCards.Add(card);
        }
        
        DebugLogger.LogInfo($"{levelCards.Count} cartes générées", "MainMenu");
    }

    List<LevelData> GetFilteredLevels()
    {
        var src = LevelManager.Instance.GetAllLevels();
        var filtered = new List<LevelData>(src.Count);
        
        foreach (var lvl in src)
        {
            // A level with no questId never matches an active quest filter, since null differs
            // from the filter value.
            if (!string.IsNullOrEmpty(currentQuestFilter) && lvl.questId?.ToLower() != currentQuestFilter) continue;
            if (!string.IsNullOrEmpty(currentTypeFilter) && lvl.type?.ToLower() != currentTypeFilter) continue;
            // isEnabled is what counts as unlocked here.
            if (showOnlyUnlocked && !lvl.isEnabled) continue;
            filtered.Add(lvl);
        }
        return filtered;
    }
    #endregion

    #region Utilities

    /// <summary>
    /// Détruit les cartes actuelles
    /// </summary>
    void ClearLevelCards()
    {
        foreach (var c in levelCards)
            if (c != null && c.gameObject != null) Destroy(c.gameObject);
        
        levelCards.Clear();
    }

    /// <summary>
    /// Calcule et applique la hauteur du content en se basant sur le nombre de lignes nécessaires
    /// </summary>
    void UpdateContentHeight()
    {
        if (grid == null || levelsContainer == null)
        {
            DebugLogger.LogWarning("Grid ou levelsContainer manquant pour UpdateContentHeight", "MainMenu");
            return;
        }
        
        // The height is based on the tracked list, not on the container's children, so cards
        // awaiting destruction are not counted.
        int count = levelCards.Count;
        // When no card is shown, the height is a fixed 100 and the viewport minimum below is not
        // applied.
        if (count == 0) { levelsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100); return; }

        // Clamped to 1 to avoid a division by zero; the same clamp is used on the grid, so both
        // agree on the column count.
        int cols = Mathf.Max(1, columns);
        // The float cast is required because integer division would round 7 / 3 down to 2 and drop
        // the last, partial row.
        int rows = Mathf.CeilToInt(count / (float)cols);

        // Calcul direct: padding vertical + lignes * hauteur + espacements
        float verticalPadding = padding.top + padding.bottom;
        // Worked example with the defaults and 7 cards: rows = 3, so 80 of padding + 3 × 170 + 2 ×
        // 30 of spacing = 650. Spacing only applies between rows, hence rows - 1.
        float contentH = verticalPadding + rows * cellSize.y + Mathf.Max(0, rows - 1) * spacing.y;
        
        // S'assure que le content est au moins aussi grand que le viewport pour permettre le scroll
        float viewportH = viewport ? viewport.rect.height : 600f;
        // The content is always at least 50 taller than the viewport, so the view can scroll even
        // when every card fits. With a 600 viewport, the 650 above is kept; with 2 cards (330),
        // the height becomes 650.
        float minContentHeight = Mathf.Max(contentH, viewportH + 50f); // Ajout d'une marge pour être sûr

        levelsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, minContentHeight);

        if (debugMode) DebugLogger.Log($"Items: {count}, Rows: {rows}, ContentH: {minContentHeight:F0}, ViewportH: {viewportH:F0}", "MainMenu");
        
        // Force le rebuild du layout
        LayoutRebuilder.ForceRebuildLayoutImmediate(levelsContainer);
        
        // Force le rebuild du ScrollRect
        if (scrollRect != null)
            scrollRect.Rebuild(CanvasUpdate.PostLayout);
    }

    /// <summary>
    /// Remonte automatiquement le scroll tout en haut
    /// </summary>
    void ScrollToTop()
    {
        if (scrollRect != null)
        {
            // In a ScrollRect, 1 is the top of the content; zeroing velocity stops inertia from
            // moving it again.
            scrollRect.verticalNormalizedPosition = 1.0f;
            scrollRect.velocity = Vector2.zero;
        }
    }
    #endregion

    #region Public API & Utilities

    /// <summary>
    /// Clic sur une carte de niveau -> lance le chargement
    /// </summary>
    public void OnLevelCardClicked(LevelData level)
    {
        if (level == null)
        {
            DebugLogger.LogError("Niveau null !", "MainMenu");
            return;
        }

        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
            if (loadingText != null) loadingText.text = $"Chargement de {level.title}...";
        }

        if (LevelManager.Instance != null)
            LevelManager.Instance.LoadLevel(level.id);
        else
            DebugLogger.LogError("LevelManager introuvable !", "MainMenu");
    }

    /// <summary>
    /// Recharge la configuration et regénère le menu
    /// </summary>
    public void RefreshMenu()
    {
        if (LevelManager.Instance != null)
            LevelManager.Instance.ReloadConfiguration(false);
        StartCoroutine(WaitForLevelManagerAndInitialize());
    }

    // --- Helpers lisibilité ---
    public void SetColumns(int col)
    {
        // The grid is updated before regenerating so that the layout and the height calculation
        // use the same column count.
        columns = Mathf.Max(1, col);
        if (grid != null) grid.constraintCount = columns;
        Regenerate();
    }

    public void SetCellSize(float w, float h)
    {
        cellSize = new Vector2(w, h);
        if (grid != null) grid.cellSize = cellSize;
        Regenerate();
    }

    public void SetSpacing(float x, float y)
    {
        spacing = new Vector2(x, y);
        if (grid != null) grid.spacing = spacing;
        Regenerate();
    }
    #endregion

    #region Debug helpers
    void Update()
    {
        // Utilisation du nouveau Input System
        var keyboard = UnityEngine.InputSystem.Keyboard.current;
        if (keyboard == null) return;
        
        // Touche ESC pour quitter - TOUJOURS ACTIF
        if (keyboard.escapeKey.wasPressedThisFrame)
        {
            Debug.Log("[MainMenuManager] 🚪 Touche ESC détectée - Quitter le jeu");
            QuitApplication();
            return;
        }
        
        // Raccourcis debug uniquement en mode debug
        if (!debugMode) return;
        
        // Reloads the configuration, then reruns the whole initialization once it is loaded again.
        if (keyboard.rKey.wasPressedThisFrame) RefreshMenu();           // R = Recharger menu
        
        if (keyboard.digit1Key.wasPressedThisFrame) SetColumns(1);      // 1 = 1 colonne
        if (keyboard.digit2Key.wasPressedThisFrame) SetColumns(2);      // 2 = 2 colonnes
        if (keyboard.digit3Key.wasPressedThisFrame) SetColumns(3);      // 3 = 3 colonnes
        if (keyboard.digit4Key.wasPressedThisFrame) SetColumns(4);      // 4 = 4 colonnes
        if (keyboard.digit5Key.wasPressedThisFrame) SetColumns(5);      // 5 = 5 colonnes
        if (keyboard.digit6Key.wasPressedThisFrame) SetColumns(6);      // 6 = 6 colonnes
        
        if (keyboard.spaceKey.wasPressedThisFrame)  // Status debug
        {
            // Debug mode only; assumes viewport and scrollRect are assigned.
            DebugLogger.Log($"ScrollRect - ContentH: {levelsContainer.rect.height}, ViewportH: {viewport.rect.height}", "MainMenu");
            DebugLogger.Log($"ScrollRect - Vertical: {scrollRect.vertical}, Position: {scrollRect.verticalNormalizedPosition}", "MainMenu");
        }
    }

    /// <summary>
    /// Ferme l'application proprement
    /// </summary>
    private void QuitApplication()
    {
        DebugLogger.LogInfo("Demande de fermeture de l'application depuis le menu principal", "MainMenu");
        Application.Quit();
        DebugLogger.LogInfo("Application fermée", "MainMenu");
    }

    #endregion
}

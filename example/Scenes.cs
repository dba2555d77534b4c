/*
 * Builds the game's scenes in code and registers three builders by name with the frame loop. The
 * Main and Player builders add only a camera, an event system and manager components, plus a
 * canvas for Player. The menu builder lays out a 1920x1080-referenced canvas with the Node and
 * Fill helpers, keeps a card template under an inactive parent, and hands every reference to a
 * MainMenuManager that it activates only once all of them are set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Compose en code les scènes du jeu, comme les tiendraient les fichiers de scène Unity
/// (les scènes et prefabs sont des assets du moteur, absents ici)
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Enregistre les scènes auprès de la boucle de frames ; tout autre nom charge une scène vide
    /// </summary>
    public static void Register()
    {
        // Names are matched as exact strings; "menu" is the name Program loads when no argument is
        // given.
        Engine.RegisterScene("Main", BuildMain);
        Engine.RegisterScene("menu", BuildMenu);
        Engine.RegisterScene("Player", BuildPlayer);
    }

    /// <summary>
    /// Scène principale : carte cliquable construite par MainSceneManager
    /// </summary>
    public static void BuildMain()
    {
        GameObject cameraObj = new GameObject("Main Camera");
        cameraObj.AddComponent<Camera>();
        cameraObj.AddComponent<ForceTransparentCamera>();

        // Each scene gets its own EventSystem with a StandaloneInputModule.
        CreateEventSystem();
        new GameObject("UnifiedLoadingManager").AddComponent<UnifiedLoadingManager>();
        new GameObject("MainSceneManager").AddComponent<MainSceneManager>();
    }

    /// <summary>
    /// Menu des niveaux : titre, filtres, liste déroulante de cartes et modèle de carte
    /// </summary>
    public static void BuildMenu()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        CreateEventSystem();
        new GameObject("GeneralConfigManager").AddComponent<GeneralConfigManager>();
        new GameObject("LevelManager").AddComponent<LevelManager>();

        // The canvas scales with the screen against a 1920x1080 reference, so the positions and
        // sizes below are in reference units.
        Transform canvas = CreateCanvas("MenuCanvas");

        // The title stretches across the full top edge: anchors (0,1) to (1,1), pivot top-centre,
        // 20 units down, 80 high, with width delta 0 so it spans the whole width.
        TextMeshProUGUI title = AddText(Node("TitleText", canvas, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1), new Vector2(0, -20), new Vector2(0, 80)), "");
        // The three filter controls share the top-left anchor, a 300x50 size and y = -120; x = 40,
        // 370 and 700 leave 30-unit gaps (40+300=340, then 370+300=670).
        TMP_Dropdown questFilter = Node("QuestFilter", canvas, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), new Vector2(40, -120), new Vector2(300, 50)).gameObject.AddComponent<TMP_Dropdown>();
        TMP_Dropdown typeFilter = Node("TypeFilter", canvas, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), new Vector2(370, -120), new Vector2(300, 50)).gameObject.AddComponent<TMP_Dropdown>();
        Toggle unlockedToggle = Node("UnlockedToggle", canvas, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), new Vector2(700, -120), new Vector2(300, 50)).gameObject.AddComponent<Toggle>();

        // Scroll view : viewport et content
        RectTransform scrollView = Node("Scroll View", canvas, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), new Vector2(0, -100), new Vector2(0, -200));
        // The scroll view above stretches over the canvas with sizeDelta (0,-200) and position
        // (0,-100): its height is H-200 and its centre sits at H/2-100, so its top is 200 below
        // the canvas top and its bottom is flush with it.
        ScrollRect scrollRect = scrollView.gameObject.AddComponent<ScrollRect>();
        RectTransform viewport = Fill("Viewport", scrollView);
        // Content spans the viewport's full width along its top edge with zero height; its top
        // pivot means any height it gets extends downward.
        RectTransform content = Node("Content", viewport, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1), Vector2.zero, Vector2.zero);

        // Panel de chargement
        RectTransform loadingPanel = Fill("LoadingPanel", canvas);
        // The loading panel fills the canvas with 80% opaque black; as a later sibling than the
        // scroll view, it is drawn over it.
        loadingPanel.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.8f);
        TextMeshProUGUI loadingText = AddText(Fill("LoadingText", loadingPanel), "");

        // Modèle de carte, gardé sous un parent inactif (le prefab)
        GameObject templates = new GameObject("Templates");
        // SetParent with false keeps the object's local values instead of preserving its world
        // position.
        templates.transform.SetParent(canvas, false);
        // The inactive parent hides the template and its children while the card itself keeps
        // activeSelf true; Host.Dump skips this whole branch because it stops at inactive objects.
        templates.SetActive(false);
        GameObject cardTemplate = CreateLevelCardTemplate(templates.transform);

        // Le gestionnaire est réveillé une fois ses références posées, comme au chargement d'une scène
        GameObject managerObj = new GameObject("MainMenuManager");
        // In Unity, Awake and OnEnable of a component added to an inactive object wait until it is
        // activated.
        managerObj.SetActive(false);
        MainMenuManager menu = managerObj.AddComponent<MainMenuManager>();
        menu.titleText = title;
        menu.viewport = viewport;
        menu.levelsContainer = content;
        menu.levelCardPrefab = cardTemplate;
        menu.scrollRect = scrollRect;
        menu.loadingPanel = loadingPanel.gameObject;
        menu.loadingText = loadingText;
        menu.questFilter = questFilter;
        menu.typeFilter = typeFilter;
        menu.showOnlyUnlockedToggle = unlockedToggle;
        // Activation runs the manager's startup with every field already assigned; activating
        // before the assignments would let it start with nulls.
        managerObj.SetActive(true);
    }

    /// <summary>
    /// Scène de jeu : le jeu de tir
    /// </summary>
    public static void BuildPlayer()
    {
        // This is the only canvas in the scene, so it is the one GameManager finds with
        // FindFirstObjectByType for its feedback panel.
        CreateCanvas("Canvas");

        GameObject cameraObj = new GameObject("Main Camera");
        cameraObj.AddComponent<Camera>();
        cameraObj.AddComponent<CameraAspectRatioEnforcer>();

        CreateEventSystem();
        // GameManager locates the crosshair and gun managers with FindFirstObjectByType once its
        // configuration has loaded.
        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("CrosshairManager").AddComponent<CrosshairManager>();
        new GameObject("GunSpriteManager").AddComponent<GunSpriteManager>();
    }

    private static GameObject CreateLevelCardTemplate(Transform parent)
    {
        // The card is 300x170, anchored at the parent's top-left corner with a centre pivot.
        RectTransform card = Node("LevelCard", parent, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(300, 170));
        card.gameObject.AddComponent<Image>().color = new Color(0.15f, 0.15f, 0.2f, 1f);

        // Anchors from y 0.35 to 1 give the thumbnail the top 65% of the card, which is 110.5 of
        // 170 units.
        Image thumbnail = Node("Thumbnail", card, new Vector2(0, 0.35f), Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero).gameObject.AddComponent<Image>();
        // The type icon is 40x40, pinned to the top-right corner and inset 8 units.
        Image typeIcon = Node("TypeIcon", card, Vector2.one, Vector2.one, Vector2.one, new Vector2(-8, -8), new Vector2(40, 40)).gameObject.AddComponent<Image>();
        // Title and Description stretch across the bottom edge with a bottom pivot: the title
        // covers y 30 to 60 and the description y 60 to 80.
        TextMeshProUGUI titleText = AddText(Node("Title", card, Vector2.zero, new Vector2(1, 0), new Vector2(0.5f, 0), new Vector2(0, 30), new Vector2(0, 30)), "");
        TextMeshProUGUI descriptionText = AddText(Node("Description", card, Vector2.zero, new Vector2(1, 0), new Vector2(0.5f, 0), new Vector2(0, 60), new Vector2(0, 20)), "");
        // Type, Quest and Difficulty sit 4 units above the bottom at the left, right and centre,
        // each 24 high (y 4 to 28).
        TextMeshProUGUI typeText = AddText(Node("Type", card, Vector2.zero, Vector2.zero, Vector2.zero, new Vector2(8, 4), new Vector2(120, 24)), "");
        TextMeshProUGUI questText = AddText(Node("Quest", card, new Vector2(1, 0), new Vector2(1, 0), new Vector2(1, 0), new Vector2(-8, 4), new Vector2(120, 24)), "");
        TextMeshProUGUI difficultyText = AddText(Node("Difficulty", card, new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0, 4), new Vector2(60, 24)), "");
        // The overlay is added last, so it draws over every other part of the card with 60% black.
        RectTransform lockedOverlay = Fill("LockedOverlay", card);
        lockedOverlay.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.6f);

        LevelCard levelCard = card.gameObject.AddComponent<LevelCard>();
        levelCard.thumbnailImage = thumbnail;
        levelCard.typeIcon = typeIcon;
        levelCard.titleText = titleText;
        levelCard.descriptionText = descriptionText;
        levelCard.typeText = typeText;
        levelCard.questText = questText;
        levelCard.difficultyText = difficultyText;
        levelCard.lockedOverlay = lockedOverlay.gameObject;
        // Each icon gets its own 64x64 sprite.
        levelCard.shootingIcon = BlankSprite();
        levelCard.calculatorIcon = BlankSprite();
        levelCard.lockedIcon = BlankSprite();
        return card.gameObject;
    }

    /// <summary>
    /// Icône de remplacement vierge (les images du jeu manquent)
    /// </summary>
    private static Sprite BlankSprite()
    {
        // The sprite rectangle covers the whole texture, with a centre pivot.
        return Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
    }

    private static Transform CreateCanvas(string name)
    {
        GameObject canvasObj = new GameObject(name);
        canvasObj.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        CanvasScaler scaler = canvasObj.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1920, 1080);
        // The GraphicRaycaster lets the EventSystem hit-test UI elements on this canvas.
        canvasObj.AddComponent<GraphicRaycaster>();
        return canvasObj.transform;
    }

    private static void CreateEventSystem()
    {
        GameObject eventSystemObj = new GameObject("EventSystem");
        eventSystemObj.AddComponent<EventSystem>();
        eventSystemObj.AddComponent<StandaloneInputModule>();
    }

    private static RectTransform Node(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 position, Vector2 size)
    {
        GameObject obj = new GameObject(name);
        // Unity replaces the object's Transform when a RectTransform is added, so the component
        // returned is the object's own transform.
        obj.transform.SetParent(parent, false);
        RectTransform rect = obj.AddComponent<RectTransform>();
        rect.anchorMin = anchorMin;
        rect.anchorMax = anchorMax;
        rect.pivot = pivot;
        // anchoredPosition offsets the pivot from the anchor point; sizeDelta is the size added to
        // the span between the anchors, so it is the full size when the anchors coincide and an
        // adjustment when they stretch.
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        return rect;
    }

    /// <summary>
    /// Rectangle qui remplit tout son parent
    /// </summary>
    private static RectTransform Fill(string name, Transform parent)
    {
        // Stretched anchors with a zero sizeDelta and a zero position give exactly the parent's
        // rectangle.
        return Node(name, parent, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
    }

    private static TextMeshProUGUI AddText(RectTransform rect, string text)
    {
        TextMeshProUGUI textComponent = rect.gameObject.AddComponent<TextMeshProUGUI>();
        // Every caller passes an empty string.
        textComponent.text = text;
        return textComponent;
    }
}

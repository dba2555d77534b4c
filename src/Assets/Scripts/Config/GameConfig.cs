using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Field names are the serialized keys, so renaming a field in these classes stops existing JSON
/// from filling it.
/// </summary>
[Serializable]
public class GameConfigWrapper
{
    public GameConfigData gameConfig;
}

[Serializable]
public class QuestionsWrapper
{
    public SuccessConfig successConfig;
    public Question[] questions;
}

[Serializable]
public class SuccessConfig
{
    /// <summary>
    /// The initializers give the values an instance holds until deserialized data overwrites them.
    /// </summary>
    public bool usePercentage = false;
    public int minCorrectAnswers = 1;
    /// <summary>
    /// This is expected to be between 0 and 100, but nothing here enforces it.
    /// </summary>
    public int minCorrectPercentage = 50; // Pourcentage minimum de bonnes réponses (0-100)
    public string description = "Configuration de réussite par défaut";
}

/// <summary>
/// GameConfig has the same shape as GameConfigWrapper: a root object holding gameConfig.
/// </summary>
[Serializable]
public class GameConfig
{
    public GameConfigData gameConfig;
}

[Serializable]
public class GameConfigData
{
    [Header("URLs")]
    public string questionsUrl;
    
    [Header("Configuration de base")]
    public Resolution resolution;
    public Background background;
    public GameAssets assets;
    public Sounds sounds;
    
    [Header("Configuration du jeu")]
    public GunConfig gunConfig;
    public CrosshairConfig crosshairConfig;
    
    [Header("Zones cibles")]
    public List<TargetZoneData> targetZones;
    public ZoneTemplates zoneTemplates;
    
    /// <summary>
    /// These sections start non-null on a newly constructed instance.
    /// </summary>
    public FeedbackMessagesConfig feedbackMessages = new FeedbackMessagesConfig();
    public UIConfig uiConfig = new UIConfig();
    
    [Header("Compatibilité")]
    public Vector2 gunSize = new Vector2(120f, 80f); // Déprécié, utiliser gunConfig.gunSize
}

[Serializable]
public class Resolution
{
    public int width;
    public int height;
}

[Serializable]
public class Background
{
    public string type = "video"; // "video" ou "image"
    public string videoUrl;
    public string imageUrl;
}

[Serializable]
public class GameAssets
{
    public string impact;
    public string ledOff;
    public string ledGreen;
    public string ledRed;
    public string crosshair;
    public string gun;
    public string projectile;
    public ImpactEffect impactEffect;
}

[Serializable]
public class Sounds
{
    public string impact;
    public string success;
    public string fail;
    public string shoot;
}

[Serializable]
public class GunConfig
{
    // Rotation et miroir du tank
    public bool flipHorizontally = false; // Flip horizontal basé sur la position du curseur
    public bool enableRotation = false;
    public float rotationOffset = 0f;
    
    // Position du tank
    public Vector2 offsetFromCursor = new Vector2(-50, -30);
    public float size = 100f; // Déprécié, utiliser gunSize
    public Vector2 gunSize = new Vector2(120f, 80f);
    
    // Comportement
    public bool alwaysVisible = true;
    public float fadeSpeed = 5f;
    public bool hideDuringFeedback = true;
    
    // Frontières de déplacement
    public GunBoundaryConfig boundary = new GunBoundaryConfig();
}

[Serializable]
public class UIBandsConfig
{
    [Header("Bandes d'interface")]
    public bool showBands = true;
    public float bandHeight = 100f;
    public string bandColor = "#64477f";
    public float bandAlpha = 1f;
    public int sortingOrder = 5;
}

[Serializable]
public class QuestionDisplayConfig
{
    [Header("Configuration de l'affichage des questions")]
    public float fontSize = 36f;
    public string fontColor = "#FFFFFF";
    public bool fontBold = true;
    public TMPro.TextAlignmentOptions alignment = TMPro.TextAlignmentOptions.Center;
    public float marginTop = 20f;
    public float marginLeft = 300f;
    public float marginRight = 50f;
    public int sortingOrder = 12;
    
    [Header("Position personnalisée")]
    public bool useCustomPosition = false;
    public Vector2 customPosition = new Vector2(0f, -50f);
    
    [Header("Responsive")]
    public bool adaptToScreenSize = true;
    public float minFontSize = 24f;
    public float maxFontSize = 48f;
}

[Serializable]
public class LEDConfig
{
    public float verticalOffset = 0f; // Décalage vertical depuis le haut du bandeau (pixels)
    
    [Header("Taille et espacement des LEDs")]
    public float ledSize = 40f, ledSpacing = 50f;
    
    [Header("Position dans le bandeau")]
    public float marginLeft = 30f;
    
    [Header("Style des LEDs")]
    public bool useCustomSprites = true;
    public Color defaultOffColor = Color.gray;
    public Color defaultGreenColor = Color.green;
    public Color defaultRedColor = Color.red;
    
    [Header("Animation (optionnel)")]
    public bool enableLEDAnimation = false;
    public AnimationType animationType = AnimationType.None;
    public float animationSpeed = 1f;
}

[Serializable]
public class GunBoundaryConfig
{
    // Propriétés legacy (pour compatibilité avec l'ancien système)
    public float marginLeft = 0f;
    public float marginRight = 0f;
    public float marginTop = 0f;
    public float marginBottom = 0f;
    
    // Configuration des limites
    public bool enableBoundaryConstraints = true;
    public bool useAutomaticMargins = true;
    
    // Propriétés de configuration adaptative
    public float minX = 100f;   // Position X minimale absolue sur l'écran
    public float maxX = 1820f;  // Position X maximale absolue sur l'écran
    public float minY = 100f;   // Position Y minimale absolue sur l'écran
    public float maxY = 980f;   // Position Y maximale absolue sur l'écran
    
    /// <summary>
    /// Calcule la zone de déplacement contrainte basée sur la taille du tank et les paramètres de configuration
    /// </summary>
    /// <param name="gunSize">Taille du tank en pixels</param>
    /// <param name="screenSize">Taille de l'écran de jeu en pixels</param>
    /// <returns>Zone de déplacement contrainte pour le tank</returns>
    public Rect GetConstrainedRect(Vector2 gunSize, Vector2 screenSize)
    {
        // With constraints off, the whole screen from the origin is allowed.
        if (!enableBoundaryConstraints)
            return new Rect(0, 0, screenSize.x, screenSize.y);
        
        // marginBottom raises the low Y bound and marginTop lowers the high one, so Y grows upward
        // here.
        if (useAutomaticMargins)
        {
            // Marges automatiques basées sur la taille de l'image du pistolet
            float halfWidth = gunSize.x * 0.5f;
            float halfHeight = gunSize.y * 0.5f;
            
            // Calcul des marges automatiques + marges additionnelles
            float autoMinX = halfWidth + marginLeft;
            float autoMinY = halfHeight + marginBottom;
            float autoMaxX = screenSize.x - halfWidth - marginRight;
            float autoMaxY = screenSize.y - halfHeight - marginTop;
            
            // Example: a 120x80 gun on 1920x1080 with zero margins gives x from 60 to 1860 and y
            // from 40 to 1040.
            return new Rect(autoMinX, autoMinY, autoMaxX - autoMinX, autoMaxY - autoMinY);
        }
        else
        {
            // Configuration manuelle avec validation 
            float validMinX = minX + marginLeft;
            float validMinY = minY + marginBottom;
            float validMaxX = maxX - marginRight;
            float validMaxY = maxY - marginTop;
            
            // S'assurer que la zone est valide
            if (validMaxX <= validMinX) 
                validMaxX = validMinX + 100f;
            // An empty or inverted range is widened to 100 px above the minimum. Example: minY 100
            // with marginBottom 900 gives 1000, and maxY 980 gives 980, so the max becomes 1100.
            if (validMaxY <= validMinY) 
                validMaxY = validMinY + 100f;
            
            return new Rect(validMinX, validMinY, validMaxX - validMinX, validMaxY - validMinY);
        }
    }
}

[Serializable]
public class FeedbackMessagesConfig
{
    public string correctAnswerMessage = "BONNE RÉPONSE";
    public string incorrectAnswerMessage = "MAUVAISE RÉPONSE";
    public bool showResultMessage = true;
    public bool resultMessageInBold = true;
    public bool explanationTextBold = false;
    public string resultMessageColor = "#00FF00";
    public string incorrectMessageColor = "#FF0000";
    public float resultMessageSize = 32f;
    public bool showSeparatorLine = false;
    /// <summary>
    /// The default is two line breaks.
    /// </summary>
    public string separator = "\n\n"; // saut doublé
    public bool changeBackgroundColor = false;
    public string correctBackgroundColor = "#E8F5E8";
    public string incorrectBackgroundColor = "#F5E8E8";
    
    [Header("Images de fond du feedback")]
    public bool useBackgroundImage = false;
    public string successBackgroundImageUrl = "";
    public string failureBackgroundImageUrl = "";
    public float backgroundImageAlpha = 1f;
    public bool stretchToFitPanel = true;
    public bool useCustomPanelSize = false;
    
    [Header("Centrage du texte")]
    public bool centerTextInPanel = true;
    
    [Header("Configuration du panneau")]
    public Vector2 panelSize = new Vector2(800f, 400f);
    
    [Header("Style du texte d'explication")]
    public string explanationTextColor = "#FFFFFF";
    public float explanationTextSize = 24f;
}

[Serializable]
public class UIConfig
{
    [Header("Position du panneau")]
    public bool useCustomPosition = false;
    
    [Header("Configuration du texte de survol")]
    public float hoverTextSize = 24f;
    public string hoverTextColor = "#FFFFFF";
    public bool hoverTextBold = false;

    [Header("Configuration du panneau de survol")]
    public HoverPanelSize hoverPanelSize = new HoverPanelSize();
    public string hoverBackgroundColor = "#000000";
    public float hoverBackgroundAlpha = 0.9f;
    public Vector2 customPosition = new Vector2(0f, 15f);
    
    [Header("Bandes d'interface")]
    public UIBandsConfig bands = new UIBandsConfig();
    
    [Header("Configuration des LEDs")]
    public LEDConfig ledConfig = new LEDConfig();
    
    [Header("Configuration des questions")]
    public QuestionDisplayConfig questionDisplay = new QuestionDisplayConfig();
}

[Serializable]
public class HoverPanelSize
{
    public float width = 500f;
    public float height = 50f;
    
    public Vector2 ToVector2() => new Vector2(width, height);
}

[Serializable]
public class TargetZoneData
{
    public string id;
    /// <summary>
    /// These are the same x, y, width and height as Zone, and CreateFrom copies them across.
    /// </summary>
    public int x;
    public int y;
    public int width;
    public int height;
}

[Serializable]
public class CrosshairConfig
{
    // Configuration de la taille de base
    public bool allowPlayerResize = false;
    public float defaultSize = 50f;          // Taille par défaut (systèmes classiques)
    public float minSize = 20f;
    public float maxSize = 100f;

    // Visibilité du crosshair
    public bool alwaysShowCrosshair = true;  // Toujours afficher le crosshair de visée

    // === Paramètres de transition ON/OFF TARGET ===
    // Transition Taille On/Off Target
    public float onTargetSizeMultiplier = 1.0f;     // Multiplicateur quand on target (1.0x)
    public float offTargetSizeMultiplier = 0.5f;    // Multiplicateur quand off target (0.5x)
    public float sizeTransitionSpeed = 15.0f;        // Vitesse de transition de taille

    // Transition Transparence On/Off Target
    public float onTargetAlpha = 1.0f;               // Transparence quand on target
    public float offTargetAlpha = 0.6f;              // Transparence quand off target
    public float alphaTransitionSpeed = 10.0f;       // Vitesse de transition d'alpha

    // Options d'animation
    public bool smoothTransitions = true;            // Transitions fluides (désactivables)
}

[Serializable]
public class ZoneTemplates
{
    public List<TargetZoneData> twoChoices;
    public List<TargetZoneData> threeChoices;
    public List<TargetZoneData> fourChoices;
}

[Serializable]
public class Question
{
    public int id;
    public string question;
    public List<Answer> answers;
    public string explanation;
    public int points;
    public int answerCount; // Pour validation (2, 3, ou 4)
}

[Serializable]
public class Answer
{
    public string text;
    public bool isCorrect;
    public string zoneId;    // ID de la zone associée (optionnel)
    public int choiceIndex;  // Index du choix (optionnel)
}

[Serializable]
public class Zone
{
    public int x;
    public int y;
    public int width;
    public int height;
    
    /// <summary>
    /// Edges are inclusive on all four sides, so a point on the edge shared by two adjacent zones
    /// is inside both. Example: x 100 with width 200 accepts 100 to 300.
    /// </summary>
    public bool ContainsPoint(Vector2 point)
    {
        return point.x >= x && point.x <= x + width && 
               point.y >= y && point.y <= y + height;
    }
    
    public Vector2 GetCenter()
    {
        // Float division keeps the half pixel: x 100 with width 201 gives 200.5.
        return new Vector2(x + width / 2f, y + height / 2f);
    }
    
    public override string ToString()
    {
        return $"Zone(x:{x}, y:{y}, w:{width}, h:{height})";
    }
}

[Serializable]
public class LevelInfo
{
    public string id;
    public string name;
    public string description;
    public int difficulty;
    public string category;
    public string jsonUrl;
    public string thumbnail;
}

[Serializable]
public class LevelData
{
    public string id;
    /// <summary>
    /// This property wraps the id field, so reading or writing either one changes the same value.
    /// </summary>
    public string levelId { get => id; set => id = value; } // Alias pour GeneralConfigManager
    public string levelName;
    public string title;
    public string type;
    public string questId;
    public string configUrl;
    public string dialogueBeforeUrl;
    public string dialogueSuccessUrl;
    public string dialogueFailUrl;
    public string thumbnailUrl;
    public string sceneName; // Nom de la scène Unity à charger (ex: "EmailGame")
    public string description;
    public int difficultyLevel;
    public UnlockRequirements unlockRequirements;
    public bool isEnabled = true; // Indique si le niveau est disponible (dévérouillé)
    /// <summary>
    /// The initializer is evaluated for every new instance, so the default depends on whether
    /// GeneralConfigManager.Instance exists at that moment.
    /// </summary>
    public string returnToMapId = GeneralConfigManager.Instance != null ? GeneralConfigManager.Instance.GetDefaultMapId() : "map_Q0J1"; // L'ID de la map à laquelle revenir après ce niveau
}

[Serializable]
public class UnlockRequirements
{
    public List<string> requiredLevels;
    public int minimumScore;
    public bool requireAllPreviousLevels;
}

[Serializable]
public class LevelsIndex
{
    public List<LevelInfo> levels;
}

// Classe pour supporter les effets d'impact animés
[Serializable]
public class ImpactEffect
{
    public string type = "static"; // "static", "animated", "sprite_sheet"
    public List<string> frames; // Pour les animations image par image
    public float frameRate = 12f; // FPS pour les animations
    public float duration = 0.5f; // Durée de l'effet en secondes
    public float scale = 1f; // Échelle de l'effet
    public float width; // Largeur de l'image à afficher
    public float height; // Hauteur de l'image à afficher
}

/// <summary>
/// Classe étendue pour les réponses avec métadonnées de position UI
/// Étend la classe Answer avec les informations nécessaires pour le positionnement UI
/// </summary>
[Serializable]
public class AnswerWithZone : Answer
{
    /// <summary>
    /// Zone de détection calculée en pixels écran
    /// </summary>
    public Zone zone;
    
    /// <summary>
    /// Crée une instance AnswerWithZone à partir d'une Answer classique
    /// </summary>
    public static AnswerWithZone CreateFrom(Answer answer, TargetZoneData zoneData)
    {
        // Only the four Answer fields are copied. zoneData.id is not copied, so zoneId comes from
        // the answer. A null answer or zoneData throws NullReferenceException.
        return new AnswerWithZone
        {
            // Copier les propriétés de base
            text = answer.text,
            isCorrect = answer.isCorrect,
            zoneId = answer.zoneId,
            choiceIndex = answer.choiceIndex,
            
            // Ajouter les métadonnées UI
            zone = new Zone
            {
                x = zoneData.x,
                y = zoneData.y,
                width = zoneData.width,
                height = zoneData.height
            }
        };
    }
    
    /// <summary>
    /// Vérifie si un point est dans la zone de cette réponse
    /// </summary>
    public bool IsPointInZone(Vector2 screenPoint)
    {
        // A missing zone never matches instead of throwing.
        if (zone == null)
        {
            return false;
        }
        
        return zone.ContainsPoint(screenPoint);
    }
    
    /// <summary>
    /// Retourne les informations de debug de cette réponse
    /// </summary>
    public string GetDebugInfo()
    {
        string correctness = isCorrect ? "✅ CORRECTE" : "❌ INCORRECTE";
        string zoneInfo = zone != null ? zone.ToString() : "Zone NULL";
        return $"'{text}' [{correctness}] - {zoneInfo} - ID:{zoneId}";
    }
}

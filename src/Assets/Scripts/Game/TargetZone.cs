/*
 * Holds one answer and its rectangle in reference-resolution coordinates, and tests whether a
 * screen point falls inside that rectangle. Initialize must run first: until it does, zoneData is
 * null and every hit test returns false. The hit test scales uniformly to fit the reference
 * resolution into the screen, removes the centred bars that this fit leaves, and flips the
 * vertical axis before comparing. The reference resolution is static, so it is shared by every
 * zone.
 */
using UnityEngine;
using UnityEngine.UI;
public class TargetZone : MonoBehaviour
{
    private AnswerWithZone answer;
    private TargetZoneData zoneData;

    // Résolution de référence partagée
    private static int referenceWidth = 1920;
    /// <summary>
    /// Static, so one call to SetReferenceResolution changes the mapping for all zones at once; the
    /// defaults are 1920x1080.
    /// </summary>
    private static int referenceHeight = 1080;

    /// <summary>
    /// A zero or negative value is ignored and the previous value is kept, so the aspect ratio and
    /// scale divisions below never divide by a zero reference size.
    /// </summary>
    public static void SetReferenceResolution(int width, int height)
    {
        if (width > 0) referenceWidth = width;
        if (height > 0) referenceHeight = height;
    }

    public void Initialize(AnswerWithZone answerData)
    {
        // The rectangle values are copied into zoneData; the answer itself is kept only for its
        // text and correctness.
        answer = answerData;
        
        // Initialiser zoneData depuis AnswerWithZone
        zoneData = new TargetZoneData
        {
            id = answerData.zoneId,
            x = answerData.zone.x,
            y = answerData.zone.y,
            width = answerData.zone.width,
            height = answerData.zone.height
        };
        
        Debug.Log($"TargetZone initialisée: {answer.text} - Zone: ({zoneData.x},{zoneData.y},{zoneData.width},{zoneData.height})");
    }
    
    public bool IsPointInScreenZone(Vector2 screenPoint)
    {
        if (zoneData == null) return false;
        
        bool isMac = Application.platform == RuntimePlatform.OSXEditor || 
                    Application.platform == RuntimePlatform.OSXPlayer;
        
        if (isMac)
        {
            Debug.Log($"[TargetZone/MAC] 🍎 Vérification zone '{answer?.text}' pour point écran {screenPoint}");
            Debug.Log($"[TargetZone/MAC] Écran: {Screen.width}x{Screen.height}, Référence: {referenceWidth}x{referenceHeight}");
        }

        // === CALCUL COMPATIBLE MAC ===
        float screenAspectRatio = (float)Screen.width / Screen.height;
        float referenceAspectRatio = (float)referenceWidth / referenceHeight;
        
        // Les boutons sont positionnés dans l'espace scalé
        // Donc on doit convertir les coordonnées écran vers l'espace scalé pour la détection
        
        float scaleX, scaleY, finalScale;
        float offsetX = 0f, offsetY = 0f;
        
        // Example: on a 2560x1080 screen the ratio is 2.37, above 1.78, so finalScale = 1080/1080
        // = 1, visibleWidth = 1920 and offsetX = 320; a point at x = 1280 maps to zoneX = 960.
        if (screenAspectRatio > referenceAspectRatio) 
        {
            // Écran plus large - ajout de pillarboxes sur les côtés
            finalScale = (float)Screen.height / referenceHeight;
            scaleX = scaleY = finalScale;
            
            float visibleWidth = referenceWidth * finalScale;
            offsetX = (Screen.width - visibleWidth) / 2f;
            
            if (isMac)
            {
                Debug.Log($"[TargetZone/MAC] Mode: Pillarboxes (écran large), offsetX={offsetX:F1}, scale={finalScale:F3}");
            }
        }
        else if (screenAspectRatio < referenceAspectRatio)
        {
            // Écran plus haut - ajout de letterboxes en haut/bas
            finalScale = (float)Screen.width / referenceWidth;
            scaleX = scaleY = finalScale;
            
            float visibleHeight = referenceHeight * finalScale;
            offsetY = (Screen.height - visibleHeight) / 2f;
            
            if (isMac)
            {
                Debug.Log($"[TargetZone/MAC] Mode: Letterboxes (écran haut), offsetY={offsetY:F1}, scale={finalScale:F3}");
            }
        }
        else
        {
            // Ratios identiques
            scaleX = (float)Screen.width / referenceWidth;
            scaleY = (float)Screen.height / referenceHeight;
            
            if (isMac)
            {
                Debug.Log($"[TargetZone/MAC] Mode: Ratio identique, scaleX={scaleX:F3}, scaleY={scaleY:F3}");
            }
        }
        
        // Convertir les coordonnées écran vers l'espace des zones JSON
        float zoneX = (screenPoint.x - offsetX) / scaleX;
        // Screen y grows upward, but zone y is measured from the top edge, so it is flipped.
        // Example: on a 1920x1080 screen, y = 1000 gives zoneY = 80.
        float zoneY = (Screen.height - screenPoint.y - offsetY) / scaleY;
        
        // Debug de la conversion
        if (isMac)
        {
            Debug.Log($"[TargetZone/MAC] Conversion: Screen({screenPoint.x:F1},{screenPoint.y:F1}) -> JSON({zoneX:F1},{zoneY:F1})");
            Debug.Log($"[TargetZone/MAC] Zone '{answer?.text}': x={zoneData.x}-{zoneData.x + zoneData.width}, y={zoneData.y}-{zoneData.y + zoneData.height}");
        }

        // All four edges are inclusive, so a point lying exactly on the border counts as inside
        // the zone.
        bool result = zoneX >= zoneData.x && zoneX <= (zoneData.x + zoneData.width) &&
                    zoneY >= zoneData.y && zoneY <= (zoneData.y + zoneData.height);
        
        if (isMac)
        {
            Debug.Log($"[TargetZone/MAC] Résultat: {(result ? "✅ DANS LA ZONE" : "❌ HORS ZONE")}");
        }
        
        return result;
    }
    
    public string GetAnswerText()
    {
        // Falls back to a placeholder text when Initialize has not supplied an answer.
        return answer?.text ?? "Réponse inconnue";
    }
    
    public bool IsCorrectAnswer()
    {
        // With no answer, the zone is treated as incorrect.
        return answer?.isCorrect ?? false;
    }
    
    public AnswerWithZone GetAnswer()
    {
        return answer;
    }
    
    // Méthode utilitaire pour debug
    public void DebugZoneLimits()
    {
        if (answer != null && zoneData != null)
        {
            Debug.Log($"Zone '{answer.text}' limites JSON: X[{zoneData.x} à {zoneData.x + zoneData.width}] Y[{zoneData.y} à {zoneData.y + zoneData.height}]");
            Debug.Log($"Zone '{answer.text}' centre: ({zoneData.x + zoneData.width/2}, {zoneData.y + zoneData.height/2})");
        }
        else
        {
            Debug.LogWarning("DebugZoneLimits: answer ou zoneData est null");
        }
    }
}

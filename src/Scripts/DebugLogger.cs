using UnityEngine;

/// <summary>
/// Journalisation centralisée : préfixe chaque message par sa catégorie entre crochets
/// </summary>
public static class DebugLogger
{
    /// <summary>
    /// Message de debug
    /// </summary>
    public static void Log(string message, string category)
    {
        Debug.Log($"[{category}] {message}");
    }

    /// <summary>
    /// Message d'information
    /// </summary>
    public static void LogInfo(string message, string category)
    {
        Debug.Log($"[{category}] {message}");
    }

    /// <summary>
    /// Avertissement
    /// </summary>
    public static void LogWarning(string message, string category)
    {
        Debug.LogWarning($"[{category}] {message}");
    }

    /// <summary>
    /// Erreur
    /// </summary>
    public static void LogError(string message, string category)
    {
        Debug.LogError($"[{category}] {message}");
    }
}

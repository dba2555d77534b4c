using UnityEngine;

/// <summary>
/// Données d'une entrée de map cliquable de la scène principale
/// (relues par la détection manuelle des clics de MainSceneManager)
/// </summary>
public class MainSceneMapEntryData : MonoBehaviour
{
    public MainSceneMapEntry entryData;

    /// <summary>
    /// Associe l'entrée de configuration à l'icône
    /// </summary>
    public void Initialize(MainSceneMapEntry entry, MainSceneManager manager)
    {
        entryData = entry;
    }
}

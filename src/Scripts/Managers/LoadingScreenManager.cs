using UnityEngine;

/// <summary>
/// Ancien écran de chargement : MainSceneManager ne fait que détecter sa présence
/// pour protéger son Canvas lors du nettoyage de la scène
/// </summary>
public class LoadingScreenManager : MonoBehaviour
{
}

using System;

/// <summary>
/// Contenu de json/general-config.json (les valeurs par défaut servent si le fichier manque)
/// </summary>
[Serializable]
public class GeneralConfig
{
    public string defaultMapId = "map_Q0J1";
    public string urlRootMaps = "STREAMING_ASSETS/json/";
    public string urlRootBackgrounds = "STREAMING_ASSETS/images/";
    public string urlRootDecorators = "STREAMING_ASSETS/images/";
}

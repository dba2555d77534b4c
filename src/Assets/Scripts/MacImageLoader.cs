using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Chargement de textures compatible Mac : un chemin local sans schéma devient une URL file://
/// </summary>
public static class MacImageLoader
{
    /// <summary>
    /// Télécharge une texture puis appelle onSuccess(texture), ou onError(message) en cas d'échec
    /// </summary>
    public static IEnumerator LoadTexture(string url, Action<Texture2D> onSuccess, Action<string> onError)
    {
        if (!string.IsNullOrEmpty(url) && !url.Contains("://"))
        {
            url = "file:///" + url.Replace("\\", "/");
        }

        Debug.Log($"[MacImageLoader] Chargement texture: {url}");

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                onSuccess(DownloadHandlerTexture.GetContent(www));
            }
            else
            {
                onError(www.error);
            }
        }
    }
}

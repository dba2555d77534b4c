/*
 * On wake, sets a camera to clear each frame to fully transparent black.
 */
using UnityEngine;

public class ForceTransparentCamera : MonoBehaviour
{
    void Awake()
    {
        // The main camera wins even when this object has its own Camera.
        Camera cam = Camera.main != null ? Camera.main : GetComponent<Camera>();
        if (cam == null) return;

        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = Color.clear; // alpha=0
    }
}

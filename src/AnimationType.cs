/// <summary>
/// Serializable animation kinds; None is first, so it is the default value.
/// </summary>
[System.Serializable]
public enum AnimationType
{
    None,
    Fade,
    Scale,
    Pulse
}

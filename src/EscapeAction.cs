/// <summary>
/// Choices for the escape action; BackToMenu is the default value.
/// </summary>
public enum EscapeAction
{
    BackToMenu,
    QuitGame,
    DoNothing
}

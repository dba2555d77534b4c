/// <summary>
/// Loading contexts; General is first, so it is the default value.
/// </summary>
public enum LoadingContext
{
    General,
    Game,
    Map,
    Video,
    Menu
}

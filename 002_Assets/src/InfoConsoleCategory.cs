/// <summary>
/// Seven info-console categories, from Error and Warning to Trackings.
/// </summary>
public enum InfoConsoleCategory{
    Error,
    Warning,
    Debug,
    SystemInfos,
    Achievements,
    LeaderBoards,
    Trackings
}

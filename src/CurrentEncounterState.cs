/// <summary>
/// The steps of one customer's visit, in the order GameController runs them.
/// </summary>
public enum CurrentEncounterState
{
    Setup,
    Intro,
    Fixing,
    Fixed,
    Outro,
    Cleanup,
    GameEnd
}

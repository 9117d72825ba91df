/// <summary>
/// Signals that EventsManager.Send_SIGNAL hands to each OnSignal listener.
/// </summary>
public enum EventSignal
{
    GetPartOfMind,
    ChangeLanguage
}

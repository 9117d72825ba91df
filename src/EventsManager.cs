/*
 * Hands game-wide signals to whoever listens. It is a plain object, always there, not a scene
 * object.
 */
public class EventsManager
{
    public static EventsManager Instance { get; } = new EventsManager();

    public event System.Action<EventSignal> OnSignal;

    public void Send_SIGNAL(EventSignal signal)
    {
        OnSignal?.Invoke(signal);
    }
}

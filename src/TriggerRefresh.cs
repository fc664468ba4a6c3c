/// <summary>
/// How a fired Trigger comes back. The modes before Persistent are removed once fired.
/// </summary>
public enum TriggerRefresh
{
    OnSceneLoad,
    OnScreenChange,
    Permanent,
    Persistent
}

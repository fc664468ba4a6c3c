/// <summary>
/// The game's input names, read through InputHandler.
/// </summary>
public enum Button
{
    Action,
    Jump,
    Attack,
    Back
}

public enum ButtonState
{
    State,
    Up,
    Down
}

public enum AxisState
{
    State,
    Positive,
    Negative
}

/// <summary>
/// InputHandler inverts Vertical on gamepads, whose stick reads negative when pushed up.
/// </summary>
public enum Axis
{
    Vertical,
    Horizontal
}

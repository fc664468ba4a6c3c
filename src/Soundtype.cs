/// <summary>
/// Stepper indexes its volumes step, jump, land in this order.
/// </summary>
public enum Soundtype
{
    step,
    jump,
    land
}

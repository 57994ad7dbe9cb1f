/// <summary>
/// Enabled: can be switched on. Turned: on, showing the strain. Disabled: no staff to plant.
/// </summary>
public enum AutoplantingState
{
    Enabled,
    Turned,
    Disabled
}

/// <summary>
/// Holds trigger counts for sales, grow and hired-staff, defaulting to 2, 2 and 1.
/// </summary>
public class TutorialButtonState
{
    public int SalesTriggerCount    = 2;
    public int GrowTriggerCount     = 2;
    public int HiredStaffTriggerCount = 1;
}

/// <summary>
/// Tells the player the crew is at its size limit.
/// </summary>
public class EmployeesLimitAlertController : BaseAlertController
{
    public EmployeesLimitAlertController(WindowsPool windowsPool)
        : base(windowsPool)
    {
    }

    public void ShowAlert()
    {
        IEmployeesController employees = Game.Controller.User.Employees;
        // The crew count and the cap are read once, when the alert is shown; with 5 hired and a
        // cap of 5 the text reads "Your crew is full (5/5)".
        string content = string.Format("Your crew is full ({0}/{1}). Level up or invite a celebrity to hire more.",
            employees.Employees.Count, employees.MaxTeamSize.Value);
        string button1Label;
        string button2Label;
        // Both labels come from the OK alert type, and Show gets null for both button callbacks.
        GetButtonLabels(AlertType.BtnOk, out button1Label, out button2Label);
        Show("Alert", content, button1Label, null, button2Label, null, -1);
    }
}

/*
 * Settings window controller whose close callback defaults to a no-op delegate.
 */
using System;

public class SettingsWindowController : BaseWindowController
{


    public Action OnSettingsWindowClosed = () =>
    {

    };

    public SettingsWindowController(WindowsPriority priority) : base(priority)
    {
    }
}

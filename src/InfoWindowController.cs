/*
 * Init creates the info window view on the canvas and hides it; nothing else is configured.
 */
using UnityEngine;

public class InfoWindowController : BaseWindowController
{
    public InfoWindowController(WindowsPriority priority) : base(priority)
    {
    }

    public override void Init()
    {
        _type = WindowType.InfoWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();
    }
}

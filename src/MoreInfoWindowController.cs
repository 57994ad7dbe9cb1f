/*
 * Builds the more-info window view hidden, then forwards Hashtable data to its presenter.
 */
using System.Collections;
public class MoreInfoWindowController : BaseWindowController
{
	private MoreInfoWindowPresenter _moreInfoWindowPresenter;

	public MoreInfoWindowController(WindowsPriority priority) : base(priority)
	{
	}

	public override void Init()
	{
		_type = WindowType.MoreInfoWindow;
		_presenter = CreateWindowView(_canvas, _type);
		_presenter.Hide();
		_moreInfoWindowPresenter = _presenter as MoreInfoWindowPresenter;
		_moreInfoWindowPresenter.Init();
	}

	public void UpdateData(Hashtable data)
	{
		// This needs Init to have run first, since the presenter field is only assigned there.
		_moreInfoWindowPresenter.UpdateData(data);
	}
}

/*
 * Button row in the dead drop list that carries the case it opens.
 */
using UnityEngine.UI;

public class DeadDropCaseItemPresenter : UIButtonPresenter
{
	public IDeadDropSuitCase SuitCase { get; set; }

	private void IsInteractive_ValueChanged(bool value)
	{
		_button.interactable = value;
	}
}

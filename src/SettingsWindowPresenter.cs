/*
 * Holds the settings window's button and toggle fields. The empty Show and Hide overrides skip the
 * base behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindowPresenter : UIDataViewPresenter
{
	public UIButtonPresenter BtnLoginGC;
	public UIButtonPresenter BtnClose;
	public UITogglePresenter TglMusic;
	public UITogglePresenter TglSFX;
	public UIPanelPresenter PanelBG;

	public override void Show()
	{
	}

	public override void Hide()
	{
	}
}

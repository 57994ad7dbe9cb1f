/*
 * Presents one building level row: lock and unlock state objects, the upgrade price and button,
 * and the level's staff and item slots, which receive the state, staff and item passed to this
 * row. Show subscribes to the upgrade button's click and Hide unsubscribes, and each click is
 * raised again as OnUpgradeButtonClicked with this row. StartHighlightAnimation fades a highlight
 * image in and out and raises OnHighlightFadeInAnimationEnd at full opacity. Hide cuts short any
 * animation that is running.
 */
using System;
using System.Collections;
using static GameConstants.BuildingConstants;
using UnityEngine;
using UnityEngine.UI;

public class BuildingLevelItemPresenter : ViewPresenter
{
	public event Action OnHighlightFadeInAnimationEnd;
	public event Action<BuildingLevelItemPresenter>  OnUpgradeButtonClicked;
	
	[SerializeField] private GameObject _stateLock;
	[SerializeField] private GameObject _stateUnlock;

	[SerializeField] private GameObject _stateHiglight;
	[SerializeField] private Image _higlightImage;
	[SerializeField] private float _highlightAnimationTime = 0.3f;
	
	[SerializeField] private Text _upgradePrice;
	[SerializeField] private UIButtonPresenter _upgradeButton;
	
	[SerializeField] private BuildingInfoItemButtonPresenter _itemButton;

	[SerializeField] private BuildingInfoStaffButtonPresenter _staffButton;

	private bool _isHighlightAnimationStarted;

	public UIButtonPresenter UpgradeButton => _upgradeButton;
	public BuildingInfoItemButtonPresenter ItemButton => _itemButton;
	public BuildingInfoStaffButtonPresenter StaffButton => _staffButton;

	public override void Show()
	{
		UpgradeButton.Command().Clicked += OnUpgradeClicked;
		base.Show();
	}
	
	public override void Hide()
	{
		UpgradeButton.Command().Clicked -= OnUpgradeClicked;
		// Stopping the coroutine and the tween together, then zeroing the alpha and hiding the
		// object, leaves the highlight as it would be after a finished animation.
		if (_isHighlightAnimationStarted)
		{
			StopAllCoroutines();
			LeanTween.cancel(_stateHiglight.gameObject);
			OnHighlightAlphaChanged(0);
			_stateHiglight.gameObject.SetActive(false);
			_isHighlightAnimationStarted = false;
		}
		base.Hide();
	}
	
	public void SetState(BuildingSlotState buildingSlotState)
	{
		// Both objects are cleared first, so None and Open show neither of them.
		_stateLock.SetActive(false);
		_stateUnlock.SetActive(false);

		switch (buildingSlotState)
		{
			case BuildingSlotState.Lock:
				_stateLock.SetActive(true);
				break;
			case BuildingSlotState.Unlock:
				_stateUnlock.SetActive(true);
				break;
		}

		_staffButton.SetState(buildingSlotState);
		_itemButton.SetState(buildingSlotState);
	}

	public void SetStaff(HumanPresenter human)
	{
		_staffButton.SetStaff(human);
	}

	public void SetItem(InventorySystem.Models.AppliedItem item)
	{
		_itemButton.SetItem(item);
	}

	public void SetUpgradePrice(int price)
	{
		// The amount is formatted first, and the dollar sign follows it.
		_upgradePrice.text = Formating.MoneyToString(price) + "$";
	}

	public void StartHighlightAnimation()
	{
		// Restarting cancels any running sequence and tween on the highlight object, so two fades
		// never change the alpha at the same time.
		StopAllCoroutines();
		LeanTween.cancel(_stateHiglight.gameObject);
		StartCoroutine(HighlightAnimation_Async());
	}

	private IEnumerator HighlightAnimation_Async()
	{
		_isHighlightAnimationStarted = true;
		_stateHiglight.gameObject.SetActive(true);
		
		LeanTween.value(_stateHiglight.gameObject, OnHighlightAlphaChanged,0 , 1, _highlightAnimationTime)
			.setEase(LeanTweenType.easeInOutQuad);
		
		// The wait matches the tween duration, so with the default 0.3 seconds the whole highlight
		// takes about 0.6 seconds.
		yield return new WaitForSeconds(_highlightAnimationTime);
		
		OnHighlightFadeInAnimationEnd?.Invoke();

		LeanTween.value(_stateHiglight.gameObject, OnHighlightAlphaChanged, 1 , 0, _highlightAnimationTime)
			.setEase(LeanTweenType.easeInOutQuad);
		yield return new WaitForSeconds(_highlightAnimationTime);
		_stateHiglight.gameObject.SetActive(false);
		_isHighlightAnimationStarted = false;
	}

	private void OnHighlightAlphaChanged(float alpha)
	{
		var higlightColor = _higlightImage.color;
		higlightColor.a = alpha;
		_higlightImage.color = higlightColor;
	}

	private void OnUpgradeClicked(ViewPresenter button)
	{		
		OnUpgradeButtonClicked?.Invoke(this);
	}

}

/*
 * Keeps a scroll list of dead drop case rows in step with the user's DeadDrops.Cases collection.
 * Init builds one row per existing case, sets the counters and subscribes to the collection's
 * change notifications. DeInit, also run from OnDestroy, removes that subscription. Add and Remove
 * events create or destroy single rows, Reset rebuilds every row, and each handled event ends by
 * refreshing the two counters from the row count. Clicking a row asks DeadDrops.OpenCase to open
 * its case; if that returns true, the dead drop canvas opens it too.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.Generic.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class CollectionDeadDropTabPresenter : UIDataViewPresenter
{
	[SerializeField]
	private ScrollRect _scrollList;

	[SerializeField]
	private GameObject _caseItemPrefab;

	[SerializeField]
	private Text _caseItemsCountText;

	[SerializeField]
	private Image _caseItemsCountImage;

	[SerializeField]
	private DeadDropCanvasController _deadDropCanvasController;

	[SerializeField]
	private UILabelPresenter _tabBadgeCount;

	[SerializeField]
	private Image _tabBadgeImage;

	/// <summary>
	/// Rows currently shown, one per case. A case only gets a row if the prefab carries a
	/// DeadDropCaseItemPresenter, and the counters read this list's Count.
	/// </summary>
	[SerializeField]
	private List<DeadDropCaseItemPresenter> _caseItemPresenters = new List<DeadDropCaseItemPresenter>();

	public override void Init()
	{
		CreateScrollItems(Game.Controller.User.DeadDrops.Cases);
		SetupCounter();
		((INotifyCollectionChanged)Game.Controller.User.DeadDrops.Cases).CollectionChanged += UpdateScrollItems;
	}

	public void DeInit()
	{
		// Skips the unsubscribe when Game.Controller is null, because the cases collection cannot
		// be reached then.
		if (Game.Controller != null)
		{
			((INotifyCollectionChanged)Game.Controller.User.DeadDrops.Cases).CollectionChanged -= UpdateScrollItems;
		}
	}

	private void UpdateScrollItems(object sender, NotifyCollectionChangedEventArgs e)
	{
		// On Reset all rows are rebuilt from the current cases. Replace and Move only
		// refresh the counter.
		if (e.Action == NotifyCollectionChangedAction.Reset)
		{
			// Walks backwards and skips null entries, which Unity reports for rows already
			// destroyed. Each row's click handler is detached before its object is destroyed.
			for (int i = _caseItemPresenters.Count - 1; i >= 0; i--)
			{
				if (_caseItemPresenters[i] != null)
				{
					_caseItemPresenters[i].Command().Clicked -= OnClick;
					Object.Destroy(_caseItemPresenters[i].gameObject);
				}
			}
			// Empties the list so the rebuild starts from zero and the counter matches the new
			// cases.
			_caseItemPresenters.Clear();
			CreateScrollItems(Game.Controller.User.DeadDrops.Cases);
			SetupCounter();
			return;
		}
		// If no ScrollRect was assigned, looks one up among the children, inactive ones included,
		// because AddItem parents rows to its content.
		if (_scrollList == null)
		{
			_scrollList = base.gameObject.GetComponentInChildren<ScrollRect>(includeInactive: true);
		}
		switch (e.Action)
		{
		case NotifyCollectionChangedAction.Add:
		{
			// Each entry in NewItems is cast to IDeadDropSuitCase and gets one row.
			for (int i = 0; i < e.NewItems.Count; i++)
			{
				AddItem((IDeadDropSuitCase)e.NewItems[i]);
			}
			break;
		}
		case NotifyCollectionChangedAction.Remove:
		{
			for (int i = 0; i < e.OldItems.Count; i++)
			{
				RemoveItem((IDeadDropSuitCase)e.OldItems[i]);
			}
			break;
		}
		}
		SetupCounter();
	}

	private void AddItem(IDeadDropSuitCase suitCase)
	{
		// Spawns the row at the origin. SetParent with worldPositionStays false then places it
		// inside the list content.
		GameObject gameObject = Object.Instantiate(_caseItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		DeadDropCaseItemPresenter component = gameObject.GetComponent<DeadDropCaseItemPresenter>();
		// A prefab without the presenter yields no row, so that case is not counted.
		if (component != null)
		{
			component.SuitCase = suitCase;
			component.transform.SetParent(_scrollList.content.transform, worldPositionStays: false);
			component.Command().Clicked += OnClick;
			_caseItemPresenters.Add(component);
		}
	}

	private void CreateScrollItems(IReadonlyList<IDeadDropSuitCase> suitCases)
	{
		if (_scrollList == null)
		{
			_scrollList = base.gameObject.GetComponentInChildren<ScrollRect>(includeInactive: true);
		}
		for (int i = 0; i < suitCases.Count; i++)
		{
			AddItem(suitCases[i]);
		}
	}

	private void OnEnable()
	{
		// Shows the dead drop canvas each time this tab becomes enabled.
		_deadDropCanvasController.Show();
	}

	private void SetupCounter()
	{
		_caseItemsCountText.text = _caseItemPresenters.Count.ToString();
		_tabBadgeCount.SetText(_caseItemPresenters.Count.ToString(), false);
		// Counter and badge are hidden when there are no rows. With 3 rows, both are shown with
		// the text 3.
		SetCounterEnabled(_caseItemPresenters.Count > 0);
		SetBadgeCounterEnabled(_caseItemPresenters.Count > 0);
	}

	private void SetCounterEnabled(bool value)
	{
		_caseItemsCountText.enabled = value;
		_caseItemsCountImage.enabled = value;
	}

	private void SetBadgeCounterEnabled(bool value)
	{
		_tabBadgeImage.gameObject.SetActive(value);
		_tabBadgeCount.gameObject.SetActive(value);
	}

	private void RemoveItem(IDeadDropSuitCase suitCase)
	{
		// Matches rows to the case by reference. Only the first match is removed, and a case with
		// no row is ignored.
		DeadDropCaseItemPresenter deadDropCaseItemPresenter = _caseItemPresenters.Find((DeadDropCaseItemPresenter cp) => cp.SuitCase == suitCase);
		if (!(deadDropCaseItemPresenter == null))
		{
			deadDropCaseItemPresenter.Command().Clicked -= OnClick;
			Object.Destroy(deadDropCaseItemPresenter.gameObject);
			_caseItemPresenters.Remove(deadDropCaseItemPresenter);
		}
	}

	private void OnClick(ViewPresenter button)
	{
		DeadDropCaseItemPresenter deadDropCaseItemPresenter = (DeadDropCaseItemPresenter)button;
		// The canvas opens the case only when DeadDrops.OpenCase returns true.
		if (Game.Controller.User.DeadDrops.OpenCase(deadDropCaseItemPresenter.SuitCase))
		{
			_deadDropCanvasController.CaseController.OpenCase(deadDropCaseItemPresenter.SuitCase);
		}
	}

	private void OnDestroy()
	{
		DeInit();
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Wrapper for list of gameObject and helper method for change visible state
/// </summary>
public class VisibilityWrapper
{
	/// <summary>
	/// Original Collection
	/// </summary>
	private List<IVisibility> _allVisibilityObjects;

	/// <summary>
	/// Collection for Visible Object
	/// </summary>
	private List<IVisibility> _visibleObjects;

	/// <summary>
	/// Collection for Invisible Object
	/// </summary>
	private List<IVisibility> _invisibleObjects;

	/// <summary>
	/// Instances come from Create, which runs Init.
	/// </summary>
	private VisibilityWrapper()
	{
	}

	/// <summary>
	/// Set all Visible object to <see cref="ids"/>
	/// <returns> return ids, was founded and changed</returns>
	/// </summary>
	public string[] SetVisibleObject(params string[] ids)
	{
		var interactable = GetVisibility(ids);
		foreach (var item in interactable)
		{
			this.SetVisibilityInternal(item, true);
		}
		// Returns ids of every matching object, including ones already in the requested state and
		// so left unchanged.
		return interactable.Select(i => i.Id).ToArray();
	}

	/// <summary>
	/// Set all invisible object to <see cref="ids"/>
	/// <returns> return ids, was founded and changed </returns>
	/// </summary>
	public string[] SetInvisibleObject(params string[] ids)
	{
		var items = GetVisibility(ids);

		foreach (var item in items)
		{
			SetVisibilityInternal(item, false);
		}

		return items.Select(i => i.Id).ToArray();
	}

	/// <summary>
	/// Default create method for tutorial util
	/// </summary>
	public static VisibilityWrapper Create(params GameObject[] roots)
	{
		var result = new VisibilityWrapper();
		result.Init(roots);
		return result;
	}

    /// <summary>
    /// Дефолтовый инит для такой обертки
    /// </summary>
    public void Init(params GameObject[] roots)
    {
        // Init resets all three lists, so calling it again drops earlier roots instead of adding
        // to them.
        _allVisibilityObjects = new List<IVisibility>();
        _visibleObjects = new List<IVisibility>();
        _invisibleObjects = new List<IVisibility>();

		for (int i = 0; i < roots.Length; i++)
		{
			RegisterVisible(roots[i]);
		}
    }

	/// <summary>
	/// Core method for Visible / Invisible
	/// </summary>
	private void SetVisibilityInternal(IVisibility item, bool state)
	{
		// Objects already in the requested state are skipped, which keeps each object in only one
		// of the two lists.
		if (item.IsVisible == state)
			return;

		if (state)
		{
			this._visibleObjects.Add(item);
			this._invisibleObjects.Remove(item);
		}
		else
		{
			_visibleObjects.Remove(item);
			_invisibleObjects.Add(item);
		}

		item.IsVisible = state;
	}

	/// <summary>
	/// Get Collection of IVisibility object that have same id strings
	/// Only for <see cref="IVisibility"/> object
	/// </summary>
	private List<IVisibility> GetVisibility(string[] ids)
	{
		return _allVisibilityObjects.FindAll(i =>
		{
			var predicate = true;
			// Keeps objects whose id appears in ids.
			return ids.Contains(i.Id) == predicate;
		});
	}

	/// <summary>
	/// Register all visible object in Game
	/// </summary>
	private void RegisterVisible(GameObject root)
	{
		// true includes inactive children, so hidden objects under the roots are registered too.
		var objects = root.GetComponentsInChildren<IVisibility>(true);
		foreach (var item in objects)
		{
			_allVisibilityObjects.Add(item);
			if (item.IsVisible)
				_visibleObjects.Add(item);
			else
				_invisibleObjects.Add(item);
		}
		// Counts are running totals across all roots registered so far, not just this root.
		Debug.LogFormat("VisibilityWrapper::RegisterInteractable - was gathered {0} object, including {1} interactive and {2} non-interactive",
			_allVisibilityObjects.Count, _visibleObjects.Count, _invisibleObjects.Count);
	}
}

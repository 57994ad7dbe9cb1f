/*
 * Creates one on-screen pointer per PointerType by loading its prefab from Resources and parenting
 * it to the main canvas. Each pointer is kept in a static dictionary, so later Current calls for
 * that type reuse it. ShowPointer shows the presenter and places its rect either over a world
 * point through the main camera or over a UI rect, and HidePointer hides it again. Dispose only
 * empties the dictionary, so the next Current call instantiates a new pointer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that handles moving Pointer around target.
/// </summary>
public class PointerController
{
	private Canvas _canvas;
	private Camera _camera;
	private RectTransform _rectTransform;
	private PointerPresenter _presenter;

	private PointerType _pointerType;
	private static Dictionary<PointerType, PointerController> _currentPointers = new Dictionary<PointerType, PointerController>(); //Статический инстанс данного класса.
	
	/// <summary>
	/// Конструктор.
	/// </summary>
	private PointerController(PointerType pointerType)
	{
		_canvas = CanvasFinder.GetMainCanvas();
		_camera = Camera.main;

		string pointerPresenterName = null;
		// Each pointer type maps to a prefab name under UI/Tutorial, e.g. PointerType.Finger loads
		// UI/Tutorial/FingerPointerOneClick.
		switch (pointerType)
		{
			case PointerType.Arrow:
				pointerPresenterName = "ArrowPointer";
				break;
			case PointerType.Finger:
				pointerPresenterName = "FingerPointerOneClick";
				break;
			case PointerType.DoubleTapFinger:
				pointerPresenterName = "FingerPointerDoubleClick";
				break;
			case PointerType.SwipeFinger:
				pointerPresenterName = "FingerSwipePointer";
				break;
			case PointerType.CrewFindArrow:
				pointerPresenterName = "CrewFindArrowPointer";
				break;
		}

		Object obj = Resources.Load<Object>("UI/Tutorial/" + pointerPresenterName);
		GameObject newPointer = Object.Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
		
		// Passing false keeps the prefab's local layout relative to the canvas instead of
		// preserving its world position.
		newPointer.transform.SetParent(_canvas.transform, false);

		_presenter = newPointer.GetComponent<PointerPresenter>();
		_rectTransform = _presenter.ViewBounds;

		_presenter.SetLowerPriority();

		// A new pointer starts hidden and becomes visible only through ShowPointer.
		HidePointer();

	}

	/// <summary>
	/// Сеттер возвращающий рект трансформ для презентера.
	/// </summary>
	public RectTransform PresenterRectTransform
	{
		get { return _rectTransform; }
	}

	public static PointerController Current(PointerType type)
	{
		// The first request for a type builds and caches its pointer, and later requests return
		// that same instance.
		if (!_currentPointers.ContainsKey(type))
		{
			_currentPointers.Add(type, Create(type));
		}
		
		return _currentPointers[type];
	}

	public static void Dispose()
	{
		_currentPointers.Clear();
	}

	/// <summary>
	/// Lets callers check whether a pointer of this type exists without creating one as a side
	/// effect.
	/// </summary>
	public static bool ExistCurrent(PointerType type)
	{
		return _currentPointers.ContainsKey(type);
	}

	/// <summary>
	/// Шелл вызов для показа указателя.
	/// </summary>
	public void ShowPointer(Vector3 targetPos, Vector2 offset, float angle)
	{
		_presenter.Show();
		// The angle is passed on as the rotation of the pointer's rect.
		_rectTransform.SetWorldPosition(targetPos, _camera, _canvas, offset, angle);
	}

	public void ShowPointer(RectTransform targetTransform, Vector2 offset, float angle)
	{
		_presenter.Show();
		_rectTransform.SetUIPosition(targetTransform, _canvas, offset, angle);
	}

	/// <summary>
	/// Шелл вызов для скрытия указателя.
	/// </summary>
	public void HidePointer()
	{
		_presenter.Hide();
	}

	/// <summary>
	/// Создает и возвращает экземпляр данного класса.
	/// </summary>
	/// <returns>Возвращает экземпляр данного класса.</returns>
	private static PointerController Create(PointerType pointerType)
	{
		var pointerController = new PointerController(pointerType);
		return pointerController;
	}
}

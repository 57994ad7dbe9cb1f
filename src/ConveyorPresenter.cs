using System.Collections.Generic;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A warehouse conveyor's places, the place of the jar it delivers, and its buttons: the link
/// button asks for the shop linking window and the sorting button opens the sorting window over
/// the conveyor.
/// </summary>
public class ConveyorPresenter : MonoBehaviour
{
    private static readonly List<ConveyorPresenter> Presenters = new List<ConveyorPresenter>();

    [SerializeField]
    private ContainerPlace[] _places;

    [SerializeField]
    private Transform _deliveringPlace;

    [SerializeField]
    private Button _linkButton;

    [SerializeField]
    private Button _sortingButton;

    [SerializeField]
    private SortingWindowButtonPresenter _sortingButtonPresenter;

    private ConveyorController _controller;

    public GameObject LinkButtonGo
    {
        get { return _linkButton.gameObject; }
    }

    public ContainerPlace[] Places
    {
        get { return _places; }
    }

    /// <summary>
    /// Where the jar that the conveyor delivers to its shop stands.
    /// </summary>
    public Transform DeliveringPlace
    {
        get { return _deliveringPlace; }
    }

    /// <summary>
    /// The presenter that shows the conveyor, or null while none does.
    /// </summary>
    public static ConveyorPresenter Find(ConveyorController controller)
    {
        return Presenters.Find(p => p._controller == controller);
    }

    public void Init(ConveyorController controller)
    {
        _controller = controller;
        if (!Presenters.Contains(this))
        {
            Presenters.Add(this);
        }

        for (int i = 0; i < _places.Length; i++)
        {
            _places[i].Init(controller);
        }

        _linkButton.onClick.RemoveListener(OpenLinking);
        _linkButton.onClick.AddListener(OpenLinking);
        _sortingButton.onClick.RemoveListener(OpenSorting);
        _sortingButton.onClick.AddListener(OpenSorting);
        _sortingButtonPresenter.SetButtonSpriteBySortingType(controller.SortingType);
    }

    private void OnDestroy()
    {
        Presenters.Remove(this);
        _linkButton.onClick.RemoveListener(OpenLinking);
        _sortingButton.onClick.RemoveListener(OpenSorting);
    }

    private void OpenLinking()
    {
        NotificationCenter.Instance.PostNotification("SellhousesLinkingWindowShouldBeOpenedNotification", new Notification(_controller));
    }

    private void OpenSorting()
    {
        var pool = MonoSingleton<WindowsPool>.Instance;
        var window = pool.GetWindowControllerByType(WindowType.ConveyorSortingWindow) as ConveyorSortingWindowController;
        if (window == null)
        {
            window = new ConveyorSortingWindowController(WindowsPriority.MiddlePriority, _controller);
        }

        window.OnSortingTypeChangedEvent -= Window_OnSortingTypeChanged;
        window.OnSortingTypeChangedEvent += Window_OnSortingTypeChanged;
        window.InitController(_controller, transform.position);
        pool.ShowWindow(window);
    }

    private void Window_OnSortingTypeChanged(ConveyorSortingType type, ConveyorController conveyor)
    {
        if (conveyor == _controller)
        {
            _sortingButtonPresenter.SetButtonSpriteBySortingType(type);
        }
    }
}

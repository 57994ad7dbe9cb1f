/*
 * Shows a scrollable set of celebrity cards for every human that can be purchased, with a
 * found/total counter and a "new" badge. OnUpdateState rebuilds everything in order: it filters
 * the humans, sizes the scroll view (whose add/remove callbacks keep _celebrityItemPresenters in
 * step), binds each card, hooks the life-start/end events and then applies the found collection.
 * Any change to FoundHumans marks the state changed and reruns that whole pass. The invite button
 * on each card follows GetCanInviteCelebrity, and the badge follows a chain of properties: the
 * count of IsNew humans sets _isShowNewBadge, which toggles _newBadgeImage.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Collections.ObjectModel.Extensions;
using System.Collections.Specialized;
using System.Linq;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;
using NotificationCenter = NotificationScripts.NotificationCenter;

public class CelebrityCollectionWindowPresenter : UIDataViewPresenter
{

    [SerializeField] private UILabelPresenter _counters;
    [SerializeField] private Color _notFoundColor;
    [SerializeField] private CustomUiScrollView _customUiScroll;
    [SerializeField] private List<CelebrityItemPresenter> _celebrityItemPresenters;
    [SerializeField] private Image _newBadgeImage;
    [SerializeField] private bool _isNeedToUseNewTagOnCard;
    [SerializeField] private UIButtonCommand.OnClickedHandler _clickHandler;
    /// <summary>
    /// One cached lambda per card, so UnsubscribeEventsItem can remove the very delegate instance
    /// it added; a freshly built lambda would not match and the old handler would stay attached.
    /// </summary>
    private Dictionary<CelebrityItemPresenter, UIButtonCommand.OnClickedHandler> _clickHandlers = new Dictionary<CelebrityItemPresenter, UIButtonCommand.OnClickedHandler>();

    /// <summary>
    /// Total used in the "found/total" counter; SetCelebritiesCollection sets it, so it must run
    /// before SetFoundCelebritiesCollection or the total reads 0.
    /// </summary>
    private int celebrityCollectionCount = 0;
    private int foundCelebritiesCollectionCount = 0;

    private List<IHuman> _celebrityHumans = new List<IHuman>();
    private IReadonlyCollection<IHuman> _foundedCelebrityNames;
    /// <summary>
    /// Humans taken off the end by RemoveCelebrity, held here so AddCelebrity can put them back in
    /// last-out, first-in order.
    /// </summary>
    private List<IHuman> _removingCelebrities = new List<IHuman>();

    public IReadOnlyProperty<bool> IsBadgeShow
    {
        get { return _isShowNewBadge; }
    }

    /// <summary>
    /// Number of humans flagged IsNew; its change handler turns it into _isShowNewBadge (count
    /// above 0 means show).
    /// </summary>
    private IntProperty _newCelebrityCount = new IntProperty();
    private Property<bool> _isShowNewBadge = new Property<bool>(false);

    /// <summary>
    /// True only when a badge image is assigned; without one, SetNewBadgeVisibility does nothing.
    /// </summary>
    public bool IsNeedToShowBadge
    {
        get { return _newBadgeImage != null; }
    }

    public override void Init()
    {
        ((INotifyCollectionChanged)Game.Controller.User.Humans.FoundHumans).CollectionChanged += FoundHumans_CollectionChanged;
        // Buttons are wired before any data arrives; the badge stays hidden until the first count
        // is computed.
        EnableButtons();
        SetNewBadgeVisibility(false);
    }

    public void DeInit()
    {
        ((INotifyCollectionChanged)Game.Controller.User.Humans.FoundHumans).CollectionChanged -= FoundHumans_CollectionChanged;
        // Mirrors Init; the life-start/end subscriptions made in SetCelebrityController are
        // removed only in OnDestroy.
        DisableButtons();
    }

    public void EnableButtons()
    {
        for (int i = 0; i < _celebrityItemPresenters.Count; i++)
        {
            SubscribeEventsItem(_celebrityItemPresenters[i]);
        }
    }

    public void DisableButtons()
    {
        for (int i = 0; i < _celebrityItemPresenters.Count; i++)
        {
            UnsubscribeEventsItem(_celebrityItemPresenters[i]);
        }
    }

    /// <summary>
    /// A card is marked found by its human's own Found flag, not by membership in the passed
    /// collection; the collection gives the counter value and is consulted by
    /// GetCanInviteCelebrity. For example, 3 found of 10 purchasable shows "3/10". Invite buttons
    /// are then recomputed because found state changes their result.
    /// </summary>
    public void SetFoundCelebritiesCollection(IReadonlyCollection<IHuman> celebrityCollection)
    {
        _foundedCelebrityNames = celebrityCollection;

        for (int i = 0; i < _celebrityItemPresenters.Count; i++)
        {
            CelebrityItemPresenter itemPresenter = _celebrityItemPresenters[i];

            bool has = itemPresenter.Celebrity.Controller.Found.Value;
            if (has)
                itemPresenter.SetCelebrityAsFound();
        }

        foundCelebritiesCollectionCount = _foundedCelebrityNames.Count;
        _counters.SetText($"{foundCelebritiesCollectionCount.ToString()}/{celebrityCollectionCount.ToString()}", false);

        UpdateCelebritiesItemsUI();
    }

    private void SetCelebritiesCollection(IEnumerable<IHuman> celebrityCollection)
    {
        // ToList takes a snapshot, so the list owned here can be edited by
        // RemoveCelebrity/AddCelebrity without touching the source sequence.
        _celebrityHumans = celebrityCollection.ToList();
        celebrityCollectionCount = _celebrityHumans.Count;

        // Resizes the scroll view first so the presenter list has one card per human before
        // binding.
        UpdateScrollItems(_celebrityHumans.Count);

        // Bounded by both lists in case the scroll view yields fewer cards than humans.
        for (int i = 0; i < _celebrityItemPresenters.Count && i < _celebrityHumans.Count; i++)
        {
            _celebrityItemPresenters[i].gameObject.SetActive(true);

            _celebrityItemPresenters[i].SetCelebrity(_celebrityHumans[i], _notFoundColor, _isNeedToUseNewTagOnCard);

            // Removing before adding keeps exactly one subscription per card and per human across
            // repeated rebuilds.
            _celebrityItemPresenters[i].OnTapHumanFindEvent -= OnTapHumanFindEvent;
            _celebrityItemPresenters[i].OnTapHumanFindEvent += OnTapHumanFindEvent;

            _celebrityHumans[i].IsNew.ValueChanged -= OnHumanIsNewChanged;
            _celebrityHumans[i].IsNew.ValueChanged += OnHumanIsNewChanged;

            _celebrityHumans[i].GetPresenter().OnPostUpdatedEvent -= OnHumanPostUpdated;
            _celebrityHumans[i].GetPresenter().OnPostUpdatedEvent += OnHumanPostUpdated;
        }

        _isShowNewBadge.ValueChanged -= SetNewBadgeVisibility;
        _isShowNewBadge.ValueChanged += SetNewBadgeVisibility;

        _newCelebrityCount.ValueChanged -= OnNewCelebrityCountChanged;
        _newCelebrityCount.ValueChanged += OnNewCelebrityCountChanged;
        // Handlers are attached first so the count computed here flows through to the badge.
        UpdateNewCelebrityCount();

        // Hides any cards beyond the number of humans.
        for (int i = _celebrityHumans.Count; i < _celebrityItemPresenters.Count; i++)
        {
            _celebrityItemPresenters[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes a card's invite state whenever a celebrity's life starts or ends, then refreshes
    /// every card immediately.
    /// </summary>
    public void SetCelebrityController()
    {
        ViewController.Events.SpawnController.CelebrityLifeStarted += OnCelebrityLifeChanged;
        ViewController.Events.SpawnController.CelebrityLifeEnded += OnCelebrityLifeChanged;

        UpdateCelebritiesItemsUI();
    }

    private void OnTapHumanFindEvent(IHuman human)
    {
        Game.Controller.FindHumanHint(human);
    }

    /// <summary>
    /// Scroll-view callback: keeps _celebrityItemPresenters matching the spawned objects and wires
    /// clicks on new cards; objects without a CelebrityItemPresenter are ignored.
    /// </summary>
    private void OnAddScrollItem(GameObject addedGO)
    {
        CelebrityItemPresenter celebrityItemPresenter = addedGO.GetComponent<CelebrityItemPresenter>();
        if (celebrityItemPresenter != null)
        {
            SubscribeEventsItem(celebrityItemPresenter);
            _celebrityItemPresenters.Add(celebrityItemPresenter);
        }
    }

    private void OnRemoveScrollItem(GameObject removedGO)
    {
        CelebrityItemPresenter celebrityItemPresenter = removedGO.GetComponent<CelebrityItemPresenter>();
        if (celebrityItemPresenter != null)
        {
            UnsubscribeEventsItem(celebrityItemPresenter);
            _celebrityItemPresenters.Remove(celebrityItemPresenter);
        }
    }

    public void UpdateScrollItems(int itemsCount)
    {
        // Ensures the add/remove callbacks have a list to work on.
        if (_celebrityItemPresenters == null)
        {
            _celebrityItemPresenters = new List<CelebrityItemPresenter>();
        }

        _customUiScroll.SetElementCount(itemsCount);
        _customUiScroll.CreateAllElements(true, OnAddScrollItem, OnRemoveScrollItem);

    }

    /// <summary>
    /// Both the card body and its invite button end up in OnClicked with the card as argument.
    /// </summary>
    private void SubscribeEventsItem(CelebrityItemPresenter itemPresenter)
    {
        itemPresenter.Command().Clicked += OnClicked;

        // The out writes the cached handler (or null) into _clickHandler; when none is cached, a
        // closure over this card is created and stored.
        if (!_clickHandlers.TryGetValue(itemPresenter, out _clickHandler))
        {
            _clickHandler = (p) => { OnClicked(itemPresenter); };
            _clickHandlers[itemPresenter] = _clickHandler;
        }

        itemPresenter.InviteButton.Command().Clicked += _clickHandler;
    }

    /// <summary>
    /// Removes the cached invite delegate; a card never subscribed has none cached, so only the
    /// body handler removal is attempted.
    /// </summary>
    private void UnsubscribeEventsItem(CelebrityItemPresenter itemPresenter)
    {
        itemPresenter.Command().Clicked -= OnClicked;

        if (_clickHandlers.TryGetValue(itemPresenter, out _clickHandler))
            itemPresenter.InviteButton.Command().Clicked -= _clickHandler;
    }

    /// <summary>
    /// Обновление данных связанных с Игрой
    /// </summary>
    private void UpdateCelebritiesItemsUI()
    {
        for (int i = 0; i < _celebrityItemPresenters.Count; i++)
        {
            CelebrityItemPresenter cp = _celebrityItemPresenters[i];
            UpdateCelebrityPresenter(cp);
        }
    }

    private void UpdateCelebrityPresenter(CelebrityItemPresenter cp)
    {
        HumanPresenter celebrity = cp.Celebrity;
        bool canInvite = GetCanInviteCelebrity(celebrity);
        cp.SetCanInviteCelebrity(canInvite);
    }

    /// <summary>
    /// Кнопка приглашения сейчас открыта?
    /// </summary>
    private bool GetCanInviteCelebrity(HumanPresenter celebrity)
    {
        if (celebrity == null)
            return false;

        //есть покупка
        if (!celebrity.Controller.CanBePurchased)
            return false;

        bool isOnLevel = ViewController.Instance.HumanPoolPresenter.IsHumanActivated(celebrity);

        bool isSettled = isOnLevel && (celebrity.Controller.Post.Value != HumanCharacteristic.Post.None
                                       || celebrity.Controller.Purchased.Value);
        if (isSettled)
            return false;

        bool isLive = isOnLevel && (celebrity.Controller.LifePoint.Value > 0);

        // Found is tested by whether the human's controller is in the collection passed to
        // SetFoundCelebritiesCollection; before that call it is treated as not found.
        bool foundHuman = _foundedCelebrityNames != null && _foundedCelebrityNames.Contains(celebrity.Controller);
        if (foundHuman)
            return !isLive;

        return true; }

    /// <summary>
    /// Updates only the first card bound to that celebrity presenter.
    /// </summary>
    private void OnCelebrityLifeChanged(HumanPresenter celebrity)
    {
        for (int i = 0; i < _celebrityItemPresenters.Count; i++)
        {
            if (_celebrityItemPresenters[i].Celebrity == celebrity)
            {
                UpdateCelebrityPresenter(_celebrityItemPresenters[i]);
                break;
            }
        }
    }

    private void OnCelebrityLeftCity(Notification notification)
    {
        UpdateCelebritiesItemsUI();
    }

    private void OnHumanPostUpdated(HumanCharacteristic.Post post)
    {
        UpdateCelebritiesItemsUI();
    }

    private void OnDestroy()
    {
        // Unsubscribes only while the ViewController still exists.
        if (ViewController.Exists)
        {
            ViewController.Events.SpawnController.CelebrityLifeStarted -= OnCelebrityLifeChanged;
            ViewController.Events.SpawnController.CelebrityLifeEnded -= OnCelebrityLifeChanged;
        }
    }

    private void OnClicked(ViewPresenter button)
    {
        // Both click paths pass a CelebrityItemPresenter (the invite path through the cached
        // closure), so the casts hold.
        HumanPresenter human = ((CelebrityItemPresenter)button).Celebrity;
        IHuman cell = ((CelebrityItemPresenter)button).Human;

        // Opening a new, not yet opened human fires its IsOpen change, which hides the card's
        // badge.
        if (cell.IsNew.Value && !cell.IsOpen.Value)
        {
            cell.SetIsOpen();
        }

        Notification notification = new Notification(human);
        // The human presenter travels as the notification payload.
        NotificationCenter.Instance.PostNotification("CelebrityInfoShouldBeOpenedNotification", notification);
    }
    private void  SetNewBadgeVisibility(bool value)
    {
        if (_newBadgeImage != null)
        {
            _newBadgeImage.gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// Recounts from scratch; for example 2 of 5 humans new sets the count to 2 and the badge on.
    /// </summary>
    private void UpdateNewCelebrityCount()
    {
        int countNewHuman = 0;
        for (int i = 0; i < _celebrityHumans.Count; i++)
        {
            if (_celebrityHumans[i].IsNew.Value)
            {
                countNewHuman++;
            }
        }
        _newCelebrityCount.Set(countNewHuman);
    }
    private void OnHumanIsNewChanged(bool value)
    {
        UpdateNewCelebrityCount();
    }
    private void OnNewCelebrityCountChanged(int value)
    {
        _isShowNewBadge.Set(value > 0);
    }
    /// <summary>
    /// Moves the last shown human to _removingCelebrities and rebuilds the cards; nothing happens
    /// on an empty list.
    /// </summary>
    private void RemoveCelebrity()
    {
        if (_celebrityHumans.Count < 1)
            return;

        int lastIndex = _celebrityHumans.Count - 1;
        IHuman human = _celebrityHumans[lastIndex];
        _celebrityHumans.Remove(human);
        _removingCelebrities.Add(human);

        SetCelebritiesCollection(_celebrityHumans);
    }
    /// <summary>
    /// Reverses RemoveCelebrity, restoring the most recently removed human to the end of the list.
    /// </summary>
    private void AddCelebrity()
    {
        if (_removingCelebrities.Count < 1)
            return;

        int lastIndex = _removingCelebrities.Count - 1;
        IHuman human = _removingCelebrities[lastIndex];
        _removingCelebrities.Remove(human);
        _celebrityHumans.Add(human);

        SetCelebritiesCollection(_celebrityHumans);
    }
    protected override void OnUpdateState()
    {
        // Only humans that can be purchased get a card.
        IEnumerable<IHuman> celebrityCollection = Game.Controller.User.Humans.Humans.Where(h => h.CanBePurchased);

        SetCelebritiesCollection(celebrityCollection);
        SetCelebrityController();
        IObservableReadonlyCollection<IHuman> founedCelebrityCollection = Game.Controller.User.Humans.FoundHumans;
        SetFoundCelebritiesCollection(founedCelebrityCollection);
    }

    private void FoundHumans_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Marks the data dirty before UpdateState so the rebuild in OnUpdateState actually runs.
        SetChanged();
        UpdateState();
    }
}

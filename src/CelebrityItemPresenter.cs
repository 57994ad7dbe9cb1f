/*
 * Renders one celebrity card: avatar, name, a closed state tinted with the not-found color or an
 * opened state, a "new" badge and invite and find buttons. SetCelebrity binds a human and resets
 * the card to closed, SetCelebrityAsFound switches it to opened, and SetCanInviteCelebrity sets
 * the invite flag. Each of these ends in UpdateUI, which derives button visibility from the found
 * and invite flags and from whether the human is active on the level. Tapping find raises
 * OnTapHumanFindEvent with the human's controller.
 */
using System;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;

public class CelebrityItemPresenter : UIButtonPresenter
{
    [SerializeField] private UILabelPresenter _name;
    [SerializeField] private Image _image;
    [SerializeField] private Image _closedImage;
    [SerializeField] private GameObject _openedStateObj;
    [SerializeField] private GameObject _closedStateObj;
    [SerializeField] private UIButtonPresenter _inviteButtonPresenter;
    [SerializeField] private GameObject _newBadgeItem;
    [SerializeField] private UIButtonPresenter _btnFind;

    /// <summary>
    /// When false, the IsNew/IsOpen handlers ignore changes and SetCelebrity never shows the badge.
    /// </summary>
    private bool _useNewTag = true;

    public event Action<IHuman> OnTapHumanFindEvent;

    public UIButtonPresenter InviteButton { get { return _inviteButtonPresenter; } }

    public HumanPresenter Celebrity { get { return _celebrity; } }
    public IHuman Human { get; private set; }

    private HumanPresenter _celebrity;
    private bool _celebrityIsFound;
    private bool _canInviteCelebrity;

    public void SetCelebrity(IHuman celebrity, Color notFoundColor, bool useNewTag = true)
    {
        _useNewTag = useNewTag;

        // On null the error is logged and the previous binding stays, though _useNewTag has
        // already been updated.
        if (celebrity == null)
        {
            Logger.Error.Log(this, $"SetCelebrity: {nameof(celebrity)} == null");
            return;
        }

        SetVisibilityNewBadge(false);
        // Detaches from the previously bound human so its later changes no longer reach this card.
        if (Human != null)
        {
            Human.IsNew.ValueChanged -= Human_IsNew_ValueChanged;
            Human.IsOpen.ValueChanged -= Human_IsOpen_ValueChanged;
        }
        Human = celebrity;
        _celebrity = celebrity.GetPresenter();

        _image.sprite = _celebrity.FullSizeInitialAvatarSprite;
        _closedImage.sprite = _celebrity.FullSizeInitialAvatarSprite;
        _closedImage.color = notFoundColor;

        _name.SetText(_celebrity.DisplayName);

        _openedStateObj.SetActive(false);
        _closedStateObj.SetActive(true);
        // Removing before adding leaves exactly one subscription even when the same human is bound
        // again.
        Human.IsNew.ValueChanged -= Human_IsNew_ValueChanged;
        Human.IsOpen.ValueChanged -= Human_IsOpen_ValueChanged;

        Human.IsNew.ValueChanged += Human_IsNew_ValueChanged;
        Human.IsOpen.ValueChanged += Human_IsOpen_ValueChanged;
        if (useNewTag)
        {
            if (Human.IsOpen.Value)
            {
                SetVisibilityNewBadge(false);
            }
            // IsNew is checked after IsOpen, so a human that is both new and open still shows the
            // badge.
            if (Human.IsNew.Value)
            {
                SetVisibilityNewBadge(true);
            }
        }
        _btnFind.Command().Clicked -= OnFindClicked;
        _btnFind.Command().Clicked += OnFindClicked;

        UpdateUI();
    }

    public void SetCelebrityAsFound()
    {
        _celebrityIsFound = true;
        _openedStateObj.SetActive(true);
        _closedStateObj.SetActive(false);

        UpdateUI();
    }

    public void SetCanInviteCelebrity(bool canInvite)
    {
        _canInviteCelebrity = canInvite;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Find shows only when found, not invitable and active on the level; for example a found
        // human away from the level shows neither button if not invitable.
        _inviteButtonPresenter.gameObject.SetActive(_canInviteCelebrity);
        bool isOnLevel = ViewController.Instance.HumanPoolPresenter.GetActiveHumanForName(_celebrity.name) != null;
        _btnFind.gameObject.SetActive(_celebrityIsFound && !_canInviteCelebrity && isOnLevel);
    }

    private void OnFindClicked(ViewPresenter presenter)
    {
        if (OnTapHumanFindEvent != null)
            OnTapHumanFindEvent(_celebrity.Controller);
    }

    /// <summary>
    /// Once opened, the handler detaches itself and hides the badge, so it acts once per
    /// SetCelebrity binding.
    /// </summary>
    private void Human_IsOpen_ValueChanged(bool obj)
    {
        if (!_useNewTag)
        {
            return;
        }
        if (obj)
        {
            Human.IsOpen.ValueChanged -= Human_IsOpen_ValueChanged;
            SetVisibilityNewBadge(false);
        }
    }
    /// <summary>
    /// Once new, the handler detaches itself and shows the badge, again once per binding.
    /// </summary>
    private void Human_IsNew_ValueChanged(bool obj)
    {
        if (!_useNewTag)
        {
            return;
        }
        if (obj)
        {
            Human.IsNew.ValueChanged -= Human_IsNew_ValueChanged;
            SetVisibilityNewBadge(true);
        }
    }
    private void SetVisibilityNewBadge(bool value)
    {
        _newBadgeItem.gameObject.SetActive(value);
    }
}

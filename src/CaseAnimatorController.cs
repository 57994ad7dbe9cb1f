/*
 * Runs the dead drop case opening. OpenCase plays the case and four start cards, and each click
 * turns the next card of the current case into a rarity-specific show card and flies it to a slot.
 * After four cards, a tap hides everything and closes the case in the user's data. Card data is
 * handed out in fixed order 0 to 3 from _indexes, whichever start card is tapped, and
 * _showCardsAnimators is rebuilt in that same order, so a list position equals a card index. Reset
 * restores this shared state before a case is shown again.
 */
using System;
using System.Collections.Generic;
using Core.Messaging;
using DeadDrop.Models;
using GameConstants;
using UnityEngine;

public class CaseAnimatorController : MonoBehaviour
{
    private const string PLAY_KEY = "Play";
    private const string OPEN_KEY = "Open";
    private const string HIDE_KEY = "Hide";

    /// <summary>
    /// Tween duration in seconds for every card move.
    /// </summary>
    private const float CARD_SPEED = 0.3f;
    /// <summary>
    /// Delay before the cards slide off and the reverse sound plays in HideCase.
    /// </summary>
    private const float CARD_FINAL_HIDE_DELAY = 0.4f;
    /// <summary>
    /// Minimum seconds between accepted clicks: with a click accepted at 10.0, one at 10.5 is
    /// ignored and one at 10.7 goes through.
    /// </summary>
    private const float _CLICK_TIME_RATE_KEY = 0.6f;

    /// <summary>
    /// Card data indexes still to hand out; Reset refills it with 0, 1, 2, 3.
    /// </summary>
    private List<int> _indexes = new List<int>();
    /// <summary>
    /// Card index taken by the latest click; SkipAnimation uses it to find the card still in
    /// flight.
    /// </summary>
    private int _currentCurtIndex = -1;
    private List<GameObject> _cards;

    [SerializeField] private DeadDropCanvasController _canvasConroller;

    [SerializeField] private GameObject _tapToContinueText;
    [SerializeField] private GameObject _tapToOpenCaseText;

    [Header("Prefabs")]
    [SerializeField] private GameObject _frontImagesSeedPrefabs;
    [SerializeField] private GameObject _frontImagesItemPrefabs;
    [SerializeField] private GameObject _frontImagesPersonPrefabs;
    [SerializeField] private GameObject _frontImagesMoneyPrefabs;

    /// <summary>
    /// The face-down cards the user taps; ShowCaseIfOpened indexes this list once per card, so the
    /// case must not hold more cards than this list.
    /// </summary>
    [SerializeField] private List<Animator> _startCardsAnimators;
    /// <summary>
    /// Filled at runtime: Reset clears it and InitCard appends one animator per initialized card.
    /// </summary>
    [SerializeField] private List<Animator> _showCardsAnimators;
    [SerializeField] private Animator _caseAnimator;

    [Header("CardsAnimators")]
    [SerializeField] private List<Animator> _showCardsAnimatorsCommon;
    [SerializeField] private Animator _showCardsAnimatorsRare;
    [SerializeField] private List<Animator> _showCardsAnimatorsSpecial;

    private DeadDropCard[] _currentCards;
    private Vector3 _startCardsPos;

    [Header("Positions")]
    [SerializeField] private Transform _rightMidlePos;

    [SerializeField] private Transform _firstPos;
    [SerializeField] private Transform _secondPos;
    [SerializeField] private Transform _thirdPos;
    [SerializeField] private Transform _fourthPos;

    [SerializeField] private DeadDropSoundController _soundController;

    /// <summary>
    /// Each event starts with an empty handler, so Invoke needs no null check.
    /// </summary>
    public event Action<int> CardOpen = a => { };
    public event Action<int> CardFlyAnimFinish = a => { };
    public event Action<int> CardWasClicked = a => { };

    /// <summary>
    /// Count of cards that reached or were snapped to a slot; it picks slots 1 to 4, and reaching 4
    /// ends the round.
    /// </summary>
    private int _openedCards;
    /// <summary>
    /// True from a click until that card's flight ends or is skipped.
    /// </summary>
    private bool _isAnyCardFlying;
    private float _lastTimeClick;
    /// <summary>
    /// Per-case counters that walk through the common and special animator lists.
    /// </summary>
    private int _commonCardsReturned;
    private int _specialCardsReturned;

    void Awake()
    {
        _startCardsPos = _startCardsAnimators[0].transform.position;
    }

    void Start()
    {
        _startCardsPos = _startCardsAnimators[0].transform.position;
        // Loads the user's current case as card data; with no case, InitCards leaves _currentCards
        // unchanged.
        InitCards(Game.Controller.User.DeadDrops.CurrentCase);
    }

    public void ShowCaseIfOpened()
    {
        if (Game.Controller.User.DeadDrops.CurrentCase != null)
        {
            // Reset hides the blocker and shows the tap-to-open text, so both are set again right
            // after it.
            Reset();

            _canvasConroller.ShowBlocker();
            _tapToOpenCaseText.SetActive(false);

            InitCards(Game.Controller.User.DeadDrops.CurrentCase);
            for (int i = 0; i < _currentCards.Length; ++i)
            {
                InitCard(_currentCards[i], i);
                _startCardsAnimators[i].gameObject.SetActive(false);
                _showCardsAnimators[i].gameObject.SetActive(true);
                ICardPresenter ccp = _showCardsAnimators[i].GetComponent<ICardPresenter>();
                // Snaps card i to slot i + 1, so card 0 lands on the first position.
                ccp.SkipAnimation(GetPositionByIndex(i + 1));
            }

            _canvasConroller.ShowBlocker();
            // Invoke calls WaitForClick by name after half a second, so the method must keep that
            // name.
            Invoke("WaitForClick", 0.5f);
        }
        else _tapToOpenCaseText.SetActive(true);
    }

    public void InitCards(IDeadDropSuitCase suitCase)
    {
        // A null case leaves the previous cards in place.
        if (suitCase == null) return;
        _currentCards = suitCase.Cards;
    }

    private void InitCard(DeadDropCard deadDropCard, int index)
    {
        // Appending assumes cards are initialized in index order after Reset, so the new animator
        // sits at position index.
        _showCardsAnimators.Add(GetCardAnimatorByType(deadDropCard.Rarity));
        ICardPresenter cardPresenter = _showCardsAnimators[index].GetComponent<ICardPresenter>();
        cardPresenter.Init(index);
        var instance = Instantiate(GetPrefabByBonusType(_currentCards[index].BonusType),
            cardPresenter.FrontImage.position, Quaternion.identity) as GameObject;
        // Any child already under FrontImage is hidden at once and destroyed, and the new front
        // image is then shown at half its scale.
        if (cardPresenter.FrontImage.childCount > 0)
        {
            var fakeTransform = cardPresenter.FrontImage.GetChild(0);
            if (fakeTransform != null)
            {
                fakeTransform.gameObject.SetActive(false);
                Destroy(fakeTransform.gameObject);
                instance.transform.localScale /= 2f;
            }
        }
        instance.transform.SetParent(cardPresenter.FrontImage);
        instance.transform.eulerAngles = new Vector3(0, 180f);
        UpdateCardPresenter(_currentCards[index], instance);
        var rarityCardPresenter = instance.GetComponent<RarityCardPresenter>();
        if (rarityCardPresenter != null)
        {
            rarityCardPresenter.UpdateView(_currentCards[index].Rarity);
        }
    }

    private void UpdateCardPresenter(DeadDropCard card, GameObject go)
    {
        // Casts the card to the subclass for its bonus type and fills the matching presenter on
        // the instantiated prefab; other bonus types are left unfilled.
        switch (card.BonusType)
        {
            case DeadDrop.Static.DeadDropCardBonusType.Celebrity:
                CelebrityDeadDropCard celebCard = card as CelebrityDeadDropCard;
                PersonDeadDropCardPresenter personCards = go.GetComponent<PersonDeadDropCardPresenter>();
                personCards.UpdateInfo(celebCard);
                break;
            case DeadDrop.Static.DeadDropCardBonusType.CharacterItem:
            case DeadDrop.Static.DeadDropCardBonusType.CharacterOutfit:
            case DeadDrop.Static.DeadDropCardBonusType.BuildingEquipment:
                ItemDeadDropCard itemCard = card as ItemDeadDropCard;
                ItemDeadDropCardPresenter itemCardPresenter = go.GetComponent<ItemDeadDropCardPresenter>();
                itemCardPresenter.UpdateData(itemCard);
                break;
            case DeadDrop.Static.DeadDropCardBonusType.SoftCurrency:
                SoftCurrencyDeadDropCard se = card as SoftCurrencyDeadDropCard;
                MoneyCardPresenter moneyCardPresenter = go.GetComponent<MoneyCardPresenter>();
                moneyCardPresenter.UpdateInfo(se);
                break;
            case DeadDrop.Static.DeadDropCardBonusType.StrainSeed:
                SeedDeadDropCard seed = card as SeedDeadDropCard;
                SeedDeadDropCardPresenter cardPresenter = go.GetComponent<SeedDeadDropCardPresenter>();
                cardPresenter.UpdateUiData(seed);
                break;
        }
    }

    private void OnEnable()
    {
        // Each time the object is enabled, the scene starts from an empty state.
        Reset();
    }

    public void OpenCase(IDeadDropSuitCase suitCase)
    {
        Reset();
        InitCards(suitCase);
        _canvasConroller.ShowBlocker();
        _tapToOpenCaseText.SetActive(false);

        _caseAnimator.gameObject.SetActive(true);
        _caseAnimator.SetTrigger(OPEN_KEY);
        foreach (var card in _startCardsAnimators)
        {
            card.transform.position = _startCardsPos;
            // Sibling index 1 puts every start card back at the same draw position among its
            // siblings.
            card.transform.SetSiblingIndex(1);
            card.gameObject.SetActive(true);
            card.SetTrigger(PLAY_KEY);
        }

        // Announces the opening with the case's Purchased flag.
        Messaging.GlobalMessageBus.Post(this, new DeadDropCaseOpenedMessage(suitCase.Purchased));
    }

    private void Reset()
    {
        _indexes.Clear();
        for (int i = 0; i < 4; i++)
            _indexes.Add(i);

        _openedCards = 0;
        _commonCardsReturned = 0;
        _specialCardsReturned = 0;
        _isAnyCardFlying = false;
        foreach (var card in _startCardsAnimators)
        {
            card.gameObject.SetActive(false);
            card.transform.position = _startCardsPos;
            // Animators are re-enabled here because clicks and flights disable them so that tweens
            // can move the cards.
            card.enabled = true;
        }

        foreach (var card in _showCardsAnimators)
        {
            card.gameObject.SetActive(false);
            card.enabled = true;
        }

        _caseAnimator.gameObject.SetActive(false);
        _canvasConroller.HideBlocker();
        _tapToOpenCaseText.SetActive(true);

        // Cleared only after the loop above has hidden the previous case's show cards.
        _showCardsAnimators.Clear();
    }

    public void HideCase()
    {
        _caseAnimator.SetTrigger(HIDE_KEY);
        _caseAnimator.gameObject.SetActive(false);

        // Each show card slides 1 unit right after the hide delay and is deactivated once its
        // tween ends.
        foreach (var card in _showCardsAnimators)
            MoveCardTo(card.gameObject, new Vector3(card.transform.position.x + 1f, card.transform.position.y, card.transform.position.z),
                () =>
                {
                    card.gameObject.SetActive(false);
                }, CARD_FINAL_HIDE_DELAY);

        MonoSingleton<Director>.Instance.Scheduler.
            Schedule(() => { _soundController.PlayCardReverseAudio(); }, CARD_FINAL_HIDE_DELAY);

        // Closes the case in the user's data at once, while the cards are still animating out.
        Game.Controller.User.DeadDrops.CloseCurrentCase();

        _canvasConroller.HideBlocker();
        _tapToOpenCaseText.SetActive(true);
    }

    private int GetIndex()
    {
        // Always takes the first entry, so indexes come out as 0, 1, 2, 3 after a Reset.
        int index = _indexes[0];
        _indexes.Remove(index);
        return index;
    }
    public void OnCardClick(int index)
    {
        if (_lastTimeClick + _CLICK_TIME_RATE_KEY > Time.time) return;
        _lastTimeClick = Time.time;

        // Finishes any card still flying first, so _openedCards counts it before the next card
        // starts.
        SkipAnimation();

        // The tapped start card only decides which face-down card flies; the card data comes from
        // GetIndex.
        _currentCurtIndex = GetIndex();
        InitCard(_currentCards[_currentCurtIndex], _currentCurtIndex);

        CardWasClicked.Invoke(index);

        _soundController.PlaySelectCardAudio();
        // Disabling the animator lets the tween move the card without the animation overriding its
        // position, and making it the last sibling draws it on top.
        _startCardsAnimators[index].enabled = false;
        _startCardsAnimators[index].transform.SetAsLastSibling();

        _isAnyCardFlying = true;
        // When the card reaches the middle, it is swapped for the show card, which is drawn above
        // the others.
        MoveCardTo(_startCardsAnimators[index].gameObject, _rightMidlePos.position, () =>
        {
            _startCardsAnimators[index].gameObject.SetActive(false);
            _showCardsAnimators[_currentCurtIndex].transform.SetAsLastSibling();
            _showCardsAnimators[_currentCurtIndex].gameObject.SetActive(true);
        });
    }

    public void OnCardFinishFly(int index)
    {
        // Runs once a show card's own flight ends and tweens the card to the next free slot; for
        // example, the third card opened goes to _thirdPos.
        _showCardsAnimators[index].enabled = false;
        _openedCards++;
        MoveCardTo(_showCardsAnimators[index].gameObject, GetPositionByIndex(_openedCards), () =>
            {
                OnCardAnimationFinish(index);
            });

        _isAnyCardFlying = false;
        // After the fourth card, the scene waits for a tap to close.
        if (_openedCards == 4) WaitForClick();
    }

    private void WaitForClick()
    {
        _tapToContinueText.SetActive(true);
        _canvasConroller.ShowBlocker();
        MonoSingleton<InputSystem.InputManager>.Instance.OnSimpleTap += TapHendler;
    }

    private void TapHendler(InputSystem.Gesture gest)
    {
        // Unsubscribes first so that a single tap closes the case only once.
        MonoSingleton<InputSystem.InputManager>.Instance.OnSimpleTap -= TapHendler;

        _tapToContinueText.SetActive(false);
        _soundController.PlayCommonClickAudio();

        HideCase();
    }

    public void SkipAnimation()
    {
        // Does nothing unless a card is mid-flight; otherwise it counts that card as opened and
        // snaps it to its slot, so with two cards opened the flying one jumps to _thirdPos.
        if (!_isAnyCardFlying) return;

        ++_openedCards;

        _soundController.StopAudio();
        var card = _showCardsAnimators[_currentCurtIndex].GetComponent<ICardPresenter>();
        card.SkipAnimation(GetPositionByIndex(_openedCards));

        CardFlyAnimFinish.Invoke(_currentCurtIndex);

        _isAnyCardFlying = false;
        if (_openedCards == 4) WaitForClick();
    }

    private void OnCardAnimationFinish(int index)
    {
        // Ignores indexes outside the show card list.
        if (index < 0 || index >= _showCardsAnimators.Count) return;

        _soundController.PlayStopCardAudio();
        // Clears any rotation left from the flight.
        _showCardsAnimators[index].transform.eulerAngles = Vector3.zero;
        CardFlyAnimFinish.Invoke(index);
    }

    public void OnCardOpen(int index)
    {
        CardOpen.Invoke(index);
    }

    private void MoveCardTo(GameObject card, Vector3 pos, Action act, float delay = 0)
    {
        // Attaches the completion callback and the optional delay to one LeanTween move lasting
        // CARD_SPEED seconds.
        LeanTween.move(card, pos, CARD_SPEED).setOnComplete(act).setDelay(delay);
    }

    private Animator GetCardAnimatorByType(Rarity type)
    {
        // Common and special cards take successive entries of their lists, so the second common
        // card of a case gets _showCardsAnimatorsCommon[1]; every rare card shares one animator,
        // and any other rarity gets null.
        switch (type)
        {
            case Rarity.Common:
                _commonCardsReturned++;
                return _showCardsAnimatorsCommon[_commonCardsReturned - 1];
            case Rarity.Special:
                _specialCardsReturned++;
                return _showCardsAnimatorsSpecial[_specialCardsReturned - 1];
            case Rarity.Rare:
                return _showCardsAnimatorsRare;
        }
        return null;
    }

    private Vector3 GetPositionByIndex(int index)
    {
        // Slots are numbered 1 to 4; any other number yields Vector3.zero.
        switch (index)
        {
            case 1:
                return _firstPos.position;
            case 2:
                return _secondPos.position;
            case 3:
                return _thirdPos.position;
            case 4:
                return _fourthPos.position;
        }
        return Vector3.zero;
    }

    private GameObject GetPrefabByBonusType(DeadDrop.Static.DeadDropCardBonusType type)
    {
        // Item, outfit and equipment cards share one prefab; an unlisted type logs an error and
        // returns null.
        switch (type)
        {
            case DeadDrop.Static.DeadDropCardBonusType.Celebrity:
                return _frontImagesPersonPrefabs;
            case DeadDrop.Static.DeadDropCardBonusType.CharacterItem:
            case DeadDrop.Static.DeadDropCardBonusType.CharacterOutfit:
            case DeadDrop.Static.DeadDropCardBonusType.BuildingEquipment:
                return _frontImagesItemPrefabs;
            case DeadDrop.Static.DeadDropCardBonusType.SoftCurrency:
                return _frontImagesMoneyPrefabs;
            case DeadDrop.Static.DeadDropCardBonusType.StrainSeed:
                return _frontImagesSeedPrefabs;
        }
        Debug.LogError("something wrong");
        return null;
    }
}

/*
 * Skins a card's frame, back and lane images according to its rarity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RarityCardPresenter : MonoBehaviour
{
    [SerializeField] Image _frame;
    [SerializeField] Image _back;
    [SerializeField] Image _lane;

    [SerializeField] List<Sprite> _frames;
    [SerializeField] List<Sprite> _backs;
    [SerializeField] List<Sprite> _lanes;

    public void UpdateView(GameConstants.Rarity type)
    {
        // Each rarity picks the same index from all three parallel lists (Common 0, Special 1,
        // Rare 2), so every list needs at least three sprites in that order; any other rarity
        // leaves the images unchanged.
        switch (type)
        {
            case GameConstants.Rarity.Common:
                _frame.sprite = _frames[0];
                _back.sprite = _backs[0];
                _lane.sprite = _lanes[0];
                break;
            case GameConstants.Rarity.Special:
                _frame.sprite = _frames[1];
                _back.sprite = _backs[1];
                _lane.sprite = _lanes[1];
                break;
            case GameConstants.Rarity.Rare:
                _frame.sprite = _frames[2];
                _back.sprite = _backs[2];
                _lane.sprite = _lanes[2];
                break;
        }
    }
}

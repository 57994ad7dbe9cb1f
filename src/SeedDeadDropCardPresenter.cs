/*
 * Fills a card for a dead drop's strain reward with name, ripe icon, strength, success, grow time,
 * effect and reward count.
 */
using DeadDrop.Models;
using UnityEngine;
using UnityEngine.UI;

public class SeedDeadDropCardPresenter : MonoBehaviour
{
    [SerializeField] private UILabelPresenter _strainName;
    [SerializeField] private Image _ripeStrainIcon;
    [SerializeField] private Text _countText;

    [Header("Stats")] [SerializeField] private UILabelPresenter _strength;
    [SerializeField] private UILabelPresenter _success;
    [SerializeField] private UILabelPresenter _growTime;
    [SerializeField] private UILabelPresenter _cureEffect;

    public void UpdateUiData(SeedDeadDropCard card)
    {
        _strainName.SetText(card.Reward.Strain.StrainName);
        _ripeStrainIcon.sprite = card.Reward.Strain.GetRipeStrainIcon();
        _strength.SetText(card.Reward.Strain.Strength.ToString());
        _success.SetText(card.Reward.Strain.Successful.ToString());
        _growTime.SetText(Formating.TimeToString(card.Reward.Strain.GrowTime));
        _cureEffect.SetText(card.Reward.Strain.Effect.ToString());
        // The count gets an x prefix, so a count of 3 shows "x3".
        _countText.text = "x" + card.Reward.Count;
    }
}

/*
 * Shows the watering bonus count as lit panels: the first CurrentBonusesCount panels are enabled
 * and the rest disabled, so a count of 2 with four panels lights panels 0 and 1.
 */
using UnityEngine;

public class WateringBonusSpritesPresenter: MonoBehaviour {
    public int CurrentBonusesCount { get; private set; }

    [SerializeField]
    private SpriteRenderer[] _bonusPanels;

    public void Show() {
        gameObject.SetActive(true);

        UpdateBonusPanels();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void AddBonus() {
        CurrentBonusesCount++;
        UpdateBonusPanels();
    }

    public void Clean() {
        CurrentBonusesCount = 0;
        UpdateBonusPanels();
    }

    private void UpdateBonusPanels() {
        for (int i = 0; i < _bonusPanels.Length; i++) {
            // A count above the number of panels simply enables all of them.
            _bonusPanels[i].enabled = i < CurrentBonusesCount;
        }
    }
}

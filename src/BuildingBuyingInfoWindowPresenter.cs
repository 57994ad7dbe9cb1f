/*
 * Info window for a building offered for purchase. UpdateBuilding fills in the name, corporation,
 * icons and two clamped stat bars, then shows one of three buttons depending on lock state. The
 * buy button's click is hooked while the window is shown and raised outward as
 * BuildingBuyRequested. Hiding unhooks it and clears the game's selection if that still points at
 * this building.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingBuyingInfoWindowPresenter : UIDataViewPresenter
{
    [SerializeField]
    private Text _nameLabel;

    [SerializeField]
    private Text _corporationNameLabel;

    [SerializeField]
    private Text _buyPriceLabel;

    [SerializeField]
    private Text _needLevelLabel;

    [SerializeField]
    private UIButtonPresenter _buyButton;

    [SerializeField]
    private UIButtonPresenter _reachLevelButton;

    [SerializeField]
    private UIButtonPresenter _comingSoonButton;

    [SerializeField]
    private BuildingIconZonePresenter _iconZonePresenter;

    [SerializeField]
    private BuildingIconTypePresenter _iconTypePresenter;

    [SerializeField]
    private BuildingIconSizePresenter _iconSizePresenter;

    [SerializeField]
    private UIProgressBarPresenter _footfallProgressBar;

    [SerializeField]
    private UIProgressBarPresenter _suspicionProgressBar;

    private IBuildingController _buildingController;

    /// <summary>
    /// Carries no building; the current one is held only privately by the window.
    /// </summary>
    public event Action BuildingBuyRequested;

    public override void Show()
    {
        base.Show();

        _buyButton.Command().Clicked += OnBtnBuyClicked;
    }


    public override void Hide()
    {
        _buyButton.Command().Clicked -= OnBtnBuyClicked;
        base.Hide();

        // Deselects only when the global selection is still this building, so a selection made
        // elsewhere in the meantime is left alone.
        if (_buildingController != null && Game.Controller.SelectedItem.Value == _buildingController)
        {
            Game.Controller.Select(null);
        }
    }

    public void UpdateBuilding(IBuildingController info)
    {
        _buildingController                   = info;
        _nameLabel.text                       = info.DisplayName;
        _corporationNameLabel.text            = info.Corporation;
        _iconTypePresenter.SetBuildingType(info.Type.Type);
        _iconZonePresenter.SetBuildingZone(info.Type.Zone);
        _iconSizePresenter.SetBuildingSize(info.Type.Size, info.Type.Zone);
        _footfallProgressBar.SetProgress(GetFootfallProgress(info.Footfall));
        _suspicionProgressBar.SetProgress(GetSuspicionProgress(info.Suspicion));

        // All three buttons are hidden first, so a window reused for another building shows only
        // the one chosen below.
        _buyButton.Hide();
        _reachLevelButton.Hide();
        _comingSoonButton.Hide();

        // Type lock wins over level lock: a building locked by type shows coming soon even if it
        // is also level-locked.
        if (info.IsLockedByType)
        {
            _comingSoonButton.Show();
        }
        else if (info.IsLocked.Value)
        {
            _reachLevelButton.Show();
            const string needLevelText = "Reach level [N]";
            // Replaces the placeholder with the unlock level; for example, 7 gives "Reach level
            // 7".
            _needLevelLabel.text = needLevelText.Replace("[N]",info.UnlockLevel.Value.ToString());
        }
        else
        {
            _buyButton.Show();
            _buyPriceLabel.text = GetPriceText(info.UpgradePrice);
        }
    }

    private void OnBtnBuyClicked(ViewPresenter button)
    {
        if (BuildingBuyRequested != null)
        {
            BuildingBuyRequested();
        }
    }

    private string GetPriceText(int price)
    {
        // Prefixes a dollar sign to the shared money formatting.
        string result = "$";
        result += Formating.MoneyToString(price);
        return result;
    }

    private float GetFootfallProgress(float footfall)
    {
        float min = Game.Controller.StaticData.City.BuildingsStats.Footfall.MinValue;
        float max = Game.Controller.StaticData.City.BuildingsStats.Footfall.MaxValue;
        // Normalizes into the static min..max range and clamps to 0..1. For example, with min 10
        // and max 50, footfall 30 gives 0.5 and footfall 60 gives 1.
        float result = (footfall - min) / (max - min);

        if (result > 1)
        {
            result = 1;
        } else if (result < 0)
        {
            result = 0;
        }

        return result;
    }

    private float GetSuspicionProgress(float suspicion)
    {
        float min = Game.Controller.StaticData.City.BuildingsStats.Suspicion.MinValue;
        float max = Game.Controller.StaticData.City.BuildingsStats.Suspicion.MaxValue;
        // Same normalization as footfall, against the suspicion range. For example, with min 0 and
        // max 200, suspicion 50 gives 0.25, and values below min give 0.
        float result = (suspicion - min) / (max - min);

        if (result > 1)
        {
            result = 1;
        }
        else if (result < 0)
        {
            result = 0;
        }

        return result;
    }
}

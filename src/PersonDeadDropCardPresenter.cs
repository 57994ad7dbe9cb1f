/*
 * Fills a card for the human in a CelebrityDeadDropCard's reward with their avatar, display name
 * and four stat bars.
 */
using System;
using Core.Messaging;
using DeadDrop.Models;
using InventorySystem.Models;
using PurchaseSystem;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class PersonDeadDropCardPresenter : MonoBehaviour
{
    [SerializeField, Header("Avatar")]
    private Image _avatar;

    [SerializeField, Header("Name")]
    private Text _name;

    [Header("Stats"), SerializeField]
    private UIProgressBarPresenter _strengthProgressBar;

    [SerializeField]
    private UIProgressBarPresenter _intelligenceProgressBar;

    [SerializeField]
    private UIProgressBarPresenter _speedProgressBar;

    [SerializeField]
    private UIProgressBarPresenter _charismaProgressBar;

    public void UpdateInfo(CelebrityDeadDropCard celebrity)
    {
        // Throws before touching the UI when the static data has no entry for the reward's human
        // id.
        Celebrities.CelebrityData celebrityData = Game.Controller.StaticData.Celebrities.GetCelebrityData(celebrity.Reward.HumanId);
        if (celebrityData == null)
        {
            throw new ArgumentException("No CelebrityData for human, id = " + celebrity.Reward.HumanId, "celebrity");
        }
        _avatar.sprite = celebrity.Reward.Human.GetPresenter().FullSizeInitialAvatarSprite;
        _name.text = celebrity.Reward.Human.DisplayName;
        // Stats are divided by 10, so a value of 6 fills 0.6 of the bar; no buff progress is set.
        this._strengthProgressBar.SetProgress(celebrity.Reward.Human.Strength.Value / 10f);
        this._speedProgressBar.SetProgress(celebrity.Reward.Human.Speed.Value / 10f);
        this._intelligenceProgressBar.SetProgress(celebrity.Reward.Human.Intelligence.Value / 10f);
        this._charismaProgressBar.SetProgress(celebrity.Reward.Human.Charisma.Value / 10f);
    }



}

/*
 * Level-up window controller. Construction creates and hides the window, wires its yes button and
 * fills it for the level in the given data. UpdateData reads the level under "LevelKey", fetches
 * that level's rewards, keeps non-item rewards and item rewards that have an item, and passes them
 * with per-reward icons to the presenter. Clicking yes hides the window, shows an alert near the
 * level cap, raises OnLevelUpWindowClosed and posts a LevelUpWindowMessage on the global bus.
 * Destroy unhooks the button.
 */
using System;
using System.Collections.Generic;
using Core.Messaging;
using RewardSystem;
using InventorySystem.Models;
using UnityEngine;
using Convert = System.Convert;

public class LevelUpWindowController : BaseWindowController
{
    private LevelUpWindowPresenter _levelUpWindowPresenter;

    public event Action OnLevelUpWindowClosed;

    public LevelUpWindowController(UIData data, WindowsPriority priority) : base(priority)
    {
        Init(data);
    }

    public void UpdateData(UIData data)
    {
        var currentLevel = Convert.ToInt32(data.GetDataForKey("LevelKey"));
        _levelUpWindowPresenter.SetLevel(currentLevel);
        var rewards = Game.Controller.User.Experience.GetRewardsForLevel(currentLevel);
        var items = new List<Reward>();

        // A null reward list is only logged; the presenter still receives an empty list.
        if (rewards !=null)
        {
            foreach (var reward in rewards)
            {
                // Item rewards without an item are left out of the list.
                if (reward is ItemReward)
                {
                    if ((reward as ItemReward).Item != null)
                    {
                        items.Add(reward);
                    }
                }
                else
                {
                    items.Add(reward);
                }
            }
        }
        else
        {
            Debug.LogWarning("rewards per level not found");
        }


        var customIcons = GetCustomIcons(items);
        _levelUpWindowPresenter.UpdateRewardItems(items, customIcons);
    }


    public override void Destroy()
    {
        _levelUpWindowPresenter.YesButton.Command().Clicked -= OnBtnYesClicked;
        base.Destroy();
    }

    private void Init(UIData data)
    {
        _type = WindowType.LevelUpWindow;
        _presenter = CreateWindowView(_canvas, Type);
        _presenter.Hide();

        _levelUpWindowPresenter = _presenter as LevelUpWindowPresenter;
        _levelUpWindowPresenter.Init();
        _levelUpWindowPresenter.YesButton.Command().Clicked += OnBtnYesClicked;

        UpdateData(data);
    }

    private void OnBtnYesClicked(ViewPresenter button)
    {
        MonoSingleton<WindowsPool>.Instance.HideWindow(this);

        // Fires at one level below MaxLevel or higher; for example, with MaxLevel 50 the alert
        // shows from current level 49 up.
        if (Game.Controller.User.Experience.CurrentLevel.Value >= Game.Controller.User.Experience.MaxLevel - 1)
        {
            string title = "Congratulations";
            string message = "Congratulations\nYou have reached highest current level possible. We are working hard to add more levels and content but feel free to keep on growing!";

            AlertWindowController dialog = new AlertWindowController(MonoSingleton
                <WindowsPool>.Instance);
            // The alert's callback does nothing, so dismissing it has no further effect here.
            dialog.ShowAlert(title, message, () =>
            {
            });
        }

        if (OnLevelUpWindowClosed != null)
        {
            OnLevelUpWindowClosed();
        }

        // Posted after the close event, with State left at its default false.
        Messaging.GlobalMessageBus.Post(this, new LevelUpWindowMessage());


    }

    public class LevelUpWindowMessage
    {
        public bool State;
    }

    private Dictionary<Reward, Sprite> GetCustomIcons(List<Reward> rewards)
    {
        // Maps each item reward whose item has an icon to that icon; other rewards get no entry.
        var customIcons = new Dictionary<Reward, Sprite>();
        for (int i = 0; i < rewards.Count; i++)
        {
            var itemReward = rewards[i] as ItemReward;
            if (itemReward != null)
            {
                ItemType item = itemReward.Item;
                if (item != null && item.Icon != null)
                {
                    customIcons[itemReward] = item.Icon;
                }
            }

        }
        return customIcons;
    }
}

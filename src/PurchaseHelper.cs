/*
 * Wraps purchase and restore requests for UI code. Before either request is sent, input is
 * disabled and every active, interactable button under the main canvas is made non-interactable.
 * The request then goes out after a 0.2 scheduler delay. When the store reports back, a second 0.2
 * delay passes before interaction is restored and the caller's callback runs. Only one pending
 * callback of each kind is held, so a new StartBuy or StartRestore replaces the one stored before
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Serialization;
using InputSystem;
using PurchaseSystem;
using QuestsSystem;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseHelper
{
  private Action<PurchaseResult> _finishAction;
  private Action<string[]> _restoreCompleted;
  private List<Button> _interactableButtons;

  public bool IsProductPurchased(ProductInfo product)
  {
    // Consumables are reported as never purchased, so they stay buyable.
    if (product.IsConsumable)
      return false;

    return Game.Controller.User.Purchases.IsPurchased(product.CurrentAlias.Id);
  }

  public void StartBuy(ProductInfo product, Action<PurchaseResult> OnFinishCallback)
  {
    // On an empty id it only logs: the callback is neither stored nor invoked, and interaction
    // stays enabled.
    if (string.IsNullOrEmpty(product.CurrentAlias.Id))
    {
      Debug.LogError("PurchaseController.PurchaseCelebrity - Can't find necessary celebrity, incorrect celebrity name: " + product.Name);
      return;
    }

    DisableGameInteraction();
    _finishAction = OnFinishCallback;

    MonoSingleton<Director>.Instance.Scheduler.Schedule(() => Game.Controller.User.Purchases.MakePurchase(product.CurrentAlias.Id, OnPurchaseCompleted), 0.2f);
  }

  public void StartRestore(Action<string[]> restoreCallback)
  {
    DisableGameInteraction();
    _restoreCompleted = restoreCallback;

    MonoSingleton<Director>.Instance.Scheduler.Schedule(() => Game.Controller.User.Purchases.RestoreCompletedPurchases(OnRestoreCompleted), 0.2f);
  }

  private void OnPurchaseCompleted(PurchaseResult result)
  {
    MonoSingleton<Director>.Instance.Scheduler.Schedule(() =>
    {
      EnableGameInteraction();

      if (_finishAction != null)
        _finishAction(result);
    }, 0.2f);
  }

  private void OnRestoreCompleted(string[] restoredIds)
  {
    MonoSingleton<Director>.Instance.Scheduler.Schedule(() =>
    {
      EnableGameInteraction();

      if (_restoreCompleted != null)
        _restoreCompleted(restoredIds);
    }, 0.2f);
  }

  private void DisableGameInteraction()
  {
    MonoSingleton<InputManager>.Instance.Disable();

    var buttons = CanvasFinder.GetMainCanvas().GetComponentsInChildren<Button>().ToList();
    // Only buttons that were interactable are remembered, so buttons that were already disabled
    // stay disabled after EnableGameInteraction.
    _interactableButtons = buttons.Where(b => b.interactable).ToList();
    _interactableButtons.ForEach(b => b.interactable = false);
  }

  private void EnableGameInteraction()
  {
    MonoSingleton<InputManager>.Instance.Enable();

    if (_interactableButtons != null)
    {
      _interactableButtons.ForEach(b =>
      {
        // Unity's null comparison also skips buttons that were destroyed while the request ran.
        if (b != null)
          b.interactable = true;
      });

      _interactableButtons.Clear();
      _interactableButtons = null;
    }
  }
}

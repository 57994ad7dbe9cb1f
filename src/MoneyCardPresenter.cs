/*
 * Writes a dead drop card's soft currency reward into a text label as +amount$. When the card or
 * its reward is null, it uses 100 and logs an error.
 */
using DeadDrop.Models;
using UnityEngine;
using UnityEngine.UI;

public class MoneyCardPresenter : MonoBehaviour
{
	[SerializeField]
	private Text _moneyCount;

	public void UpdateInfo(SoftCurrencyDeadDropCard currency)
	{
		int amount = 100;
		if (currency != null && currency.Reward != null)
		{
			amount = currency.Reward.Count;
		}
		else
		{
			UnityEngine.Debug.LogError("nullll");
		}
		_moneyCount.text = $"+{amount}$";
	}
}

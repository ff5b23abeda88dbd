// The game's coin wallet: payouts, charges and coin purchases, with purchase replies sent by name to the buyer.
using UnityEngine;

public class MGPaymentSystem : MonoBehaviour
{
	public delegate void CoinChange();

	/// <summary>
	/// Raised after every change of a balance made through this wallet.
	/// </summary>
	public static event CoinChange OnCoinChange;

	/// <summary>
	/// The platform store settings. Only a real-money store would use them; none exists here, so
	/// every purchase is paid in coins.
	/// </summary>
	public Store store;

	private static MGPaymentSystem _instance;

	public static MGPaymentSystem GetInstance()
	{
		if (_instance == null)
			_instance = FindObjectOfType<MGPaymentSystem>();
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void InitStore(Store store)
	{
		this.store = store;
	}

	/// <summary>
	/// Adds amount to coins; a negative amount is a charge and is not checked against the balance.
	/// </summary>
	public void AddCoins(int amount, ref int coins)
	{
		coins += amount;
		RaiseCoinChange();
	}

	/// <summary>
	/// Buys amount of item for coinPrice each. With enough coins the price is taken and the
	/// receiver's PurchaseSuccessful is called; otherwise nothing is taken and PurchaseFailed is
	/// called. Both are found by name, private ones included.
	/// </summary>
	public void BuyItem(Inapp item, int amount, GameObject receiver, ref int coins)
	{
		int price = item.coinPrice * amount;
		if (price <= coins)
		{
			coins -= price;
			RaiseCoinChange();
			if (receiver != null)
				receiver.SendMessage("PurchaseSuccessful", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			if (receiver != null)
				receiver.SendMessage("PurchaseFailed", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void BuyItem(VehicleObject item, GameObject receiver, ref int coins)
	{
		BuyItem(item, 1, receiver, ref coins);
	}

	void RaiseCoinChange()
	{
		if (OnCoinChange != null)
			OnCoinChange();
	}
}

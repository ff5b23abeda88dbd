// The game's priced item: the base of Product, PlotObject and VehicleObject, sold through MGPaymentSystem.
using UnityEngine;

public class Inapp : ScriptableObject
{
	public enum Type
	{
		COINS,
		PRODUCT
	}

	public Type inappType;
	public int coinPrice;
	/// <summary>
	/// The platform store's product id. Only a real-money store would use it; none exists here.
	/// </summary>
	public string inapp_name = string.Empty;

	public Inapp()
	{
	}

	public string coinPriceText
	{
		get { return coinPrice.ToString(); }
	}
}

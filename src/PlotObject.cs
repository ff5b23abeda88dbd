/*
 * Defines a purchasable plot asset whose ParcelType flags give its terrain, along with texts, an
 * icon and a price read from a serialized field.
 */
using UnityEngine;

public class PlotObject : Inapp {

	[EnumFlags]
	public ParcelType parcelType;

	[System.Flags]
	public enum ParcelType {
		None = 0,
		Marshy = 1 << 0,
		Rocky =  1 << 1,
		Standard = 1 << 2,
	}

	public string parcelName;
	
	[Multiline()]
	public string parcelDescription;
	public string parcelSize;
	public string plotIcon;

	[SerializeField]
	private float _price;
	public float price {
		get { return _price; }
		private set {}
	}
}

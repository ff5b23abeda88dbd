/*
 * Describes a product asset, with texts, icon data, a prefab and a separate model, delivery price,
 * weight per unit and store sell unit, plus Factories flags that name which factories it belongs
 * to.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Product : Inapp {

	[EnumFlags]
	public Factories factories;

	public string productName;
	public string productDesc;
	public string productIcon;
	public int deliveryPrice;

	public GameObject prefab;
	[Tooltip("Sam model bez skryptow")]
	public GameObject model; 

	//uncountable is for countless things like paint or concrete
	public bool uncountable;
	//just a description, it cant affect a thing
	public string unit;

	public string iconAtlasName;
	public string iconName;
	public Mesh meshIcon;

	public float productWeightPerUnit;
	public int storeSellUnit;
	[Tooltip("Tylko jesli produkt jest czescia wiekszego objektu - uzywane do statycznych pojazdow")]
	public ScriptableObject wholeObject;
	
	/// <summary>
	/// Each factory is its own bit, so one product can list several, for example CementFactory |
	/// WoodFactory = 3.
	/// </summary>
	[System.Flags]
	public enum Factories {
		None = 0,
		CementFactory = 1 << 0,
		WoodFactory = 1 << 1,
		DirtFactory = 1 << 2
	}

	public bool playersProcuct = true;
	public bool deliverable = true;
}

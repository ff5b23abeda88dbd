// The game's platform-store settings: the licence public key that CheckLVL checks and MGPaymentSystem keeps.
using UnityEngine;

public class Store : ScriptableObject
{
	/// <summary>
	/// Base64 DER (SubjectPublicKeyInfo) RSA public key of the app's store listing.
	/// </summary>
	public string google_key = string.Empty;
}

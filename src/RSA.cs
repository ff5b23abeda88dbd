// The game's licence-check helper: reads the modulus and exponent out of a Base64 DER RSA public key.
using System;

public static class RSA
{
	/// <summary>
	/// Decodes a Base64 SubjectPublicKeyInfo (the store's licence key). A missing or malformed key
	/// gives empty arrays rather than null.
	/// </summary>
	public static void SimpleParseASN1(string publicKeyBase64, ref byte[] modulus, ref byte[] exponent)
	{
		modulus = new byte[0];
		exponent = new byte[0];
		if (string.IsNullOrEmpty(publicKeyBase64))
			return;
		try
		{
			byte[] der = Convert.FromBase64String(publicKeyBase64);
			using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create())
			{
				rsa.ImportSubjectPublicKeyInfo(der, out _);
				System.Security.Cryptography.RSAParameters parameters = rsa.ExportParameters(false);
				modulus = parameters.Modulus;
				exponent = parameters.Exponent;
			}
		}
		catch (FormatException)
		{
		}
		catch (System.Security.Cryptography.CryptographicException)
		{
		}
	}
}

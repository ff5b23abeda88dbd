/*
 * Runs an Android licence check. Start reads the RSA public key from `store`. On Android, Start
 * also loads a Java helper class from the bundled jar. When FacebookManager reports it is
 * initialized, FbInitialized builds that helper with a random nonce and with Process as its
 * callback. Process then reads the response code, the signed data and the signature that the
 * helper left in its fields. It checks the signature against the public key and logs a "License"
 * event with the result. Awake keeps the object alive across scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class CheckLVL : MonoBehaviour
{
	/// <summary>
	/// Jar bytes that LoadServiceBinder writes to the cache folder and then loads the helper class
	/// from.
	/// </summary>
	public TextAsset ServiceBinder;
	public Store store;

	private string m_PublicKey_Base64;
	private string m_PublicKey_Modulus_Base64  = "<Set to output from SimpleParseASN1>";
	private string m_PublicKey_Exponent_Base64 = "< .. and here >";

	/// <summary>
	/// Modulus and exponent read by VerifySignature. They are filled only in Start, so a signature
	/// check needs Start to have run first.
	/// </summary>
	private System.Security.Cryptography.RSAParameters m_PublicKey;

	private bool    m_RunningOnAndroid = false;
	private AndroidJavaObject m_Activity = null;
	private AndroidJavaObject m_LVLCheckType = null;
	private AndroidJavaObject m_LVLCheck = null;
	private string m_PackageName;
	/// <summary>
	/// Random non-negative nonce that FbInitialized passes to the helper's create call.
	/// </summary>
	private int    m_Nonce = 0;

	private string m_ButtonMessage = "Invalid LVL key!\nCheck the source...";
	private bool   m_ButtonEnabled = true;

	/// <summary>
	/// Set by Process on every callback, whether or not the signature checks out.
	/// </summary>
	private bool   m_LVL_Received = false;

	private string m_ResponseCode_Received;
    private string m_PackageName_Received;
    private int    m_Nonce_Received = 0;

	private int    m_VersionCode_Received = 0;

	private string m_UserID_Received;

	private string m_Timestamp_Received;

	private int    m_MaxRetry_Received = 0;
	private string m_LicenceValidityTimestamp_Received;
	private string m_GracePeriodTimestamp_Received;
	private string m_UpdateTimestamp_Received;

	private string m_FileName1_Received;
	private string m_FileName2_Received;

	private string m_FileURL1_Received = "";
	private string m_FileURL2_Received = "";

	private int    m_FileSize1_Received = 0;
	private int    m_FileSize2_Received = 0;

	void Awake()
    {
		DontDestroyOnLoad( gameObject );
    }
	
	void OnEnable(){
	    // Subscribing here makes FacebookManager finishing its start-up the trigger for the
	    // licence request.
	    FacebookManager.OnFbInitialized += FbInitialized;
	}
	void OnDisbale(){
	    FacebookManager.OnFbInitialized -= FbInitialized;
	}
	
	void Start()
	{
		// `store` must be set in the Inspector; otherwise this line throws NullReferenceException.
		m_PublicKey_Base64 = store.google_key;
		// Convert the (Base64 encoded) RSA public key
		// into the RSAParameters structure.
		RSA.SimpleParseASN1( m_PublicKey_Base64, ref m_PublicKey.Modulus, ref m_PublicKey.Exponent );
		// The parsed modulus and exponent are stored as Base64 strings and then decoded back into
		// m_PublicKey, which leaves the same bytes in the key.
		m_PublicKey_Modulus_Base64 = System.Convert.ToBase64String(m_PublicKey.Modulus);
		m_PublicKey_Exponent_Base64 = System.Convert.ToBase64String(m_PublicKey.Exponent);

		m_PublicKey.Modulus  = System.Convert.FromBase64String(m_PublicKey_Modulus_Base64);
		m_PublicKey.Exponent = System.Convert.FromBase64String(m_PublicKey_Exponent_Base64);

		// android.os.Build resolves only on Android. Elsewhere the early return leaves
		// m_LVLCheckType null and the button text at its error default.
		m_RunningOnAndroid = new AndroidJavaClass("android.os.Build").GetRawClass () != System.IntPtr.Zero;
        if (!m_RunningOnAndroid)
            return;
		LoadServiceBinder ();

		System.Security.Cryptography.SHA1CryptoServiceProvider DataHasher = new System.Security.Cryptography.SHA1CryptoServiceProvider();
		m_ButtonMessage = "Check LVL";
    }

    void LoadServiceBinder()
    {
        byte[] classJarBytes = ServiceBinder.bytes;
        
		// The current activity supplies the package name here. FbInitialized also hands it to the
		// helper's constructor.
		m_Activity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

		m_PackageName = m_Activity.Call<string>("getPackageName"); 
		
		// The jar is written to the cache folder under a subfolder named after the package.
		// DexClassLoader needs the odex folder as its output directory and uses the app's class
		// loader as its parent.
		string tempDir = Path.Combine(m_Activity.Call<AndroidJavaObject>("getCacheDir").Call<string>("getPath"), m_PackageName);
		Directory.CreateDirectory(tempDir);
		File.WriteAllBytes(tempDir + "/classes.jar", classJarBytes);

        Directory.CreateDirectory(tempDir + "/odex");
		AndroidJavaObject classLoader = new AndroidJavaObject("dalvik.system.DexClassLoader", tempDir + "/classes.jar", tempDir + "/odex", null, m_Activity.Call<AndroidJavaObject>("getClassLoader"));
		// The class is looked up before the temporary folder is deleted on the next line.
		m_LVLCheckType = classLoader.Call<AndroidJavaObject>("findClass", new object[1]{"com.unity3d.plugin.lvl.ServiceBinder"});
		Directory.Delete(tempDir, true);
    }

	void FbInitialized(){
	    // Four random bytes become the nonce. `& int.MaxValue` clears the sign bit: bytes that
	    // form -5 (0xFFFFFFFB) give 0x7FFFFFFB = 2147483643.
	    byte[] nonceBytes = new byte[4];
	    new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(nonceBytes);
	    m_Nonce = BitConverter.ToInt32(nonceBytes, 0) & int.MaxValue;
	
		object[] parm = new object[1];
		parm [0] = new AndroidJavaObject[1] { m_Activity };

		// Needs m_LVLCheckType, which LoadServiceBinder sets only on Android. newInstance receives
		// the activity wrapped in a one-element array, and the first constructor is used.
		m_LVLCheck = m_LVLCheckType.Call<AndroidJavaObject[]>("getConstructors")[0].Call<AndroidJavaObject>("newInstance", parm);

		object[] args = new object[2];
		args[0] = m_Nonce;
		// The helper runs this runnable, which calls Process, once it has a result.
		args[1] = new AndroidJavaRunnable(Process);

		m_LVLCheck.Call("create", args); 
	}

    /// <summary>
    /// Splits a query such as "?a=1&amp;b=2" into unescaped pairs {a: "1", b: "2"}. Each pass scans
    /// to the next '&amp;' and splits at the first '=', so any later '=' stays in the value. An
    /// empty string returns an empty dictionary.
    /// </summary>
    internal static Dictionary<string, string> DecodeExtras(string query)
    {
        var decodedExtra = new Dictionary<string, string>();
        if (query.Length == 0)
        {
            return decodedExtra;
        }

        string encodedQuery = query;
        int n = encodedQuery.Length;
        int i = 0;
        bool first = true;

        while (i <= n)
        {
            int valuePos = -1;
            int valueEnd = -1;

            for (int j = i; j < n; j++)
            {
                if ((valuePos == -1) && (encodedQuery[j] == '=')) 
                {
                    valuePos = j + 1;
                }
                else if (encodedQuery[j] == '&') 
                {
                    valueEnd = j;
                    break;
                }
            }

            // A leading '?' is skipped only on the first segment, and only after the scan. For
            // "?a=1", valuePos is 3 and i becomes 1, so the name is Substring(1, 1) = "a".
            if (first) 
            {
				first = false;
                if (encodedQuery[i] == '?')
				{
                    i++;
				}
            }

			string name;
            // A segment with no '=' gets a null name and its whole text becomes the value.
            // Dictionary.Add then throws ArgumentNullException; a repeated name throws
            // ArgumentException.
            if (valuePos == -1)
			{
                name = null;
                valuePos = i;
            }
			else
			{
                name = WWW.UnEscapeURL(encodedQuery.Substring(i, valuePos - i - 1));
			}

            // With no '&' left, this is the last segment: it runs to the end of the string, and i
            // = -1 ends the loop after the pair is added.
            if (valueEnd < 0)
			{
                i = -1;
                valueEnd = encodedQuery.Length;
            }
			else
			{
                i = valueEnd + 1;
            }

			string value = WWW.UnEscapeURL(encodedQuery.Substring(valuePos, valueEnd - valuePos));
            decodedExtra.Add(name, value);

            if (i == -1) {
                break;
            }
        }

        return decodedExtra;
    }

	/**
	 * We get the UTC epoch time, in milliseconds.
	 * DateTimeKind.Utc is unnecessary.
	 * Added just to emphasize the fact that this
	 * is a UTC epoch time.
	 */
	private long ConvertEpochSecondsToTicks(long secs)
	{
		DateTime epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		long msecsBetween10000AD = 10000;
		long secsBetween10000AD;

		DateTime dt = DateTime.MaxValue;
		// The upper clamp is the tick span from the epoch to DateTime.MaxValue divided by 10000.
		// This keeps the result at or below DateTime.MaxValue.Ticks.
		secsBetween10000AD = (dt.Ticks - epoch1970.Ticks) / msecsBetween10000AD;
	                                                  
		if (secs < 0) {
			secs = 0;
		}
		if (secs > secsBetween10000AD) {
			secs = secsBetween10000AD;
		}
	                                                      
		// Each unit of secs adds 10000 ticks. Negative input counts as 0, and secs = 1500 gives
		// the epoch's ticks plus 15,000,000.
		long ticks = epoch1970.Ticks + (secs * msecsBetween10000AD);

		return ticks;
	}

	/// <summary>
	/// Checks a PKCS#1 v1.5 RSA signature over the SHA-1 hash of the UTF-8 bytes of signedData. Bad
	/// Base64, or a key or signature the provider rejects, returns false instead of throwing.
	/// </summary>
	private bool VerifySignature(string signedData, string signatureBase64)
	{
		try
		{
			System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
			rsa.ImportParameters(m_PublicKey);
			byte[] signature = System.Convert.FromBase64String(signatureBase64);
			System.Security.Cryptography.SHA1CryptoServiceProvider sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
			byte[] hash = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(signedData));
			return rsa.VerifyHash(hash, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA1"), signature);
		}
		catch (FormatException)
		{
			return false;
		}
		catch (System.Security.Cryptography.CryptographicException)
		{
			return false;
		}
	}

	void Process()
	{
		m_LVL_Received = true;
		m_ButtonMessage = "Check LVL";
		m_ButtonEnabled = true;
		int retRespCode;
		string strSignedData, strSignature;

		if (m_LVLCheck == null)
            return;
		
		// The helper leaves its result in the fields _arg0 to _arg2. Clearing m_LVLCheck makes any
		// later callback stop at the null check above.
		retRespCode = m_LVLCheck.Get<int> ("_arg0");
		strSignedData = m_LVLCheck.Get<string> ("_arg1");
		strSignature = m_LVLCheck.Get<string> ("_arg2");
		m_LVLCheck = null;

		m_ResponseCode_Received = retRespCode.ToString();

		// A result counts only if the code is non-negative, both strings are present and the
		// signature is valid. Codes 0 and 1 are then swapped before logging (0 → 1, 1 → 0), and
		// other codes pass through unchanged. Every other case logs -1.
		if (retRespCode >= 0 && !string.IsNullOrEmpty(strSignedData) && !string.IsNullOrEmpty(strSignature) && VerifySignature(strSignedData, strSignature)) {
			if (retRespCode == 0)
			{
				retRespCode = 1;
			}
			else if (retRespCode == 1)
			{
				retRespCode = 0;
			}

			FacebookManager.GetInstance().LogEvent("License", retRespCode, null);
		} else {
			m_PackageName_Received = "<Failed>";
			FacebookManager.GetInstance().LogEvent("License", -1, null);
		}
	}
}

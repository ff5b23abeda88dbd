/*
 * Holds serialized game settings and builds the save-folder layout. The path getters chain, so the
 * profiles folder is the persistent data path plus /profiles/, and CheckEnvironment creates each
 * missing level in that order. CheckTestProfile installs a rich test profile, but only in debug
 * builds with the flag set.
 */
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class EnvironmentConfiguration {

	public int startCoinsValue;
	public Store store;
	public Transform eventSystem;
	public VehicleObject firstVehicle;
	public VehicleObject crane;

	public RenderTexture buildingRenderTexture;

	public string dataDirectoryName = "Construction Pro 2016";
	public string devPageUrl = "http://studio.example/";
    public string devSupportEmail = "support@studio.example";
    public string rewiredScene = "Rewired";

    public float buildingCompletionBonusPercent = 1.1f;

    /// <summary>
    /// Composite format string with two placeholders.
    /// </summary>
    public string deliveryMessage = "{0,0} delivered to {1,0}";

    [Tooltip("Ile sekund trwa wyciemnienie ekranu")]
    [SerializeField]
    private float _fadeInOutSpeed = 1f;

    public int vehicleDeliveryPrice = 100;
    public int craneDeliveryPrice = 500;

    public Color unsnappedObjectColor = Color.white;
    public Color snappTargetObjectColor = Color.green;
    public Color targetObjectColor = Color.yellow;

    public float traveledDistanceMultiplier = 1f;
    public float heapPenaltyMultiplier = 5f;
    [SerializeField]
    private bool testProfile;

    public float fadeInOutSpeed {
        get { return _fadeInOutSpeed; }
    }

    public string GetDocumentsDirectoryPath() {
        return Application.persistentDataPath;
	}

	public string GetDataDirectoryPath()
    {
        return GetDocumentsDirectoryPath();
	}

	public string GetProfilesDirectory()
    {
        return GetDataDirectoryPath() + "/profiles/";
	}

	public void CheckEnvironment()
	{
		// An empty persistent data path raises an exception before any folder is created.
		if ( GetDocumentsDirectoryPath() == string.Empty )
		{
            throw new Exception( "Documents directory not forund" );
		}
        
        if ( !Directory.Exists( GetDataDirectoryPath() ) )
		{
            Directory.CreateDirectory( GetDataDirectoryPath() );
		}

		if ( !Directory.Exists( GetProfilesDirectory() ) )
		{
			Directory.CreateDirectory( GetProfilesDirectory() );
		}
	}

    public bool IsTestProfile() {
        // Needs both the serialized flag and a debug build, so a release build never gets the test
        // profile.
        if(testProfile && Debug.isDebugBuild) {
            return true;
        }
        return false;
    }

    public void CheckTestProfile()
    {
        if (IsTestProfile())
        {
            // The profile starts with 500000 coins and replaces GameController's current profile
            // directly.
            Profile p = new Profile();
            p.userName = "Test profile name";
            p.profileData = new ProfileData();
            p.profileData.coins = 500000;
            GameController.getInstance().currentProfile = p;
        }
    }
}

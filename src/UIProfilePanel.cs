/*
 * Fills the player profile screen from the GameController singleton when Build runs. It covers the
 * name, level, company value, current truck, the counters and the level progress. It shows either
 * the selected construction's mission data or a no-mission placeholder, and it rebuilds the
 * achievement list from achievementsList. The remaining methods are button handlers for
 * leaderboards, friend invites and sharing the company value.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIProfilePanel : UIPanel
{
   public Image profileIcon;
   public Text profileName;
   public Text currentLevel;
   public Text maxLevel;
   public Text companyValue;
   public Image levelFill;
   public Text levelFillPercent;
   public Text currentLevelStats;
   public Text totalDistance;
   public Text fines;
   public Image currentTruckImage;
   public Text currentTruckName;
   
   public Text missionName;
   public Image missionFill;
   public Text missionFillPercent;
   public Text missionDescription;

   public GameObject missionData;
   public GameObject noMissionData;
   
   public AchievementsList achievementsList;
   public RectTransform achievementPrefab;
   public RectTransform achievementsContainer;

   void Start ()
   {

   }
   

   
   public override void Build ()
	{
	    profileName.text = GameController.getInstance().currentProfile.userName;
	    currentLevel.text = GameController.getInstance().currentProfile.playerLevel.ToString();
	    
	    companyValue.text = GameController.getInstance().currentProfile.GetCompanyValue().ToString();

	    // The truck icon is looked up in SpritesAtlas by the vehicle object's atlas and icon
	    // names. A missing current vehicle would stop Build here.
	    currentTruckImage.sprite = SpritesAtlas.GetInstance().GetSprite(GameController.getInstance().currentVehicle.vehicleObject.iconAtlasName, 
	                                                                    GameController.getInstance().currentVehicle.vehicleObject.iconName);
	    currentTruckName.text = GameController.getInstance().currentVehicle.vehicleObject.vehicleName;
	    
	    // The field named fines shows the value of GetConstructionFinished.
	    fines.text = GameController.getInstance().GetConstructionFinished().ToString();
	    // "N2" gives two decimals with group separators. For example, 1234.5 becomes "1,234.50
	    // km", depending on the current culture.
	    totalDistance.text = GameController.getInstance().GetTraveledDist().ToString("N2") + " km";
	    
	    float levelFillValue = GameController.getInstance().currentProfile.GetLevelFill();
	    levelFill.fillAmount = levelFillValue;
	    // The cast truncates, so a fill of 0.876 shows "87%" and never rounds up to 88.
	    levelFillPercent.text = (int)(levelFillValue*100)+"%";
	    currentLevelStats.text = "Level "+GameController.getInstance().currentProfile.playerLevel;
	    
	    
	    //actual mission
	    if(GameController.getInstance().currentSelectedConsruction!=null)
	    {
	        // Progress comes from GetBuildingProgress as a 0 to 1 fraction. It drives both the bar
	        // fill and the truncated percentage text.
	        missionName.text = GameController.getInstance().currentSelectedConsruction.project.missionName;
	        missionDescription.text = GameController.getInstance().currentSelectedConsruction.project.shortDescription;
            float buildPercent = GameController.getInstance().currentSelectedConsruction.GetBuildingProgress();
            missionFill.fillAmount = buildPercent;
            missionFillPercent.text = (int)(buildPercent * 100) + "%";
            noMissionData.SetActive(false);
            missionData.SetActive(true);

	    }
	    else
	    {
            noMissionData.SetActive(true);
            missionData.SetActive(false);    
	    }
	    
	    
	      
	    //achievements
	      //remove from UI here
		int count = achievementsContainer.childCount;
		// The old achievement rows are removed before new ones are made, so a repeated Build does
		// not duplicate the list.
		for(int i = count-1; i >= 0; --i)
			Destroy(achievementsContainer.GetChild(i).gameObject);
		
		//create new ones
		foreach(SingleAchievement achievement in achievementsList.achievements)
		{
            RectTransform achievementObj = Instantiate(achievementPrefab) as RectTransform;
            // SetParent keeps the world transform, so the scale and local position are reset right
            // after to place the row under the container's layout.
            achievementObj.SetParent(achievementsContainer);
            achievementObj.GetComponent<RectTransform>().localScale = Vector3.one;
            achievementObj.GetComponent<RectTransform>().localPosition = Vector3.zero;
            UISingleAchievement sAchievement = achievementObj.GetComponent<UISingleAchievement>();
            sAchievement.achievement = achievement;
            sAchievement.Build();
		}
		
	}
	
	public void ShowLeaderBoards()
	{
	    SocialManager.GetInstance().ShowLeaderBoards();
	}
	
	public void InviteFriends()
	{
	    // The panel's GameObject is handed to the invite call.
	    FacebookManager.GetInstance().Invite(this.gameObject);
	}
	
	//invites
	void FriendInvited(Dictionary<string, string> usersData)
	{
	}
	
	void InvalidInvite()
	{
	    
	}
	
	public void ShareOnFacebook()
	{
        // Only the company value is passed, as a string.
        FacebookManager.GetInstance().Publish(GameController.getInstance().currentProfile.GetCompanyValue().ToString());
	}
	
	public void ShareOnTwitter()
	{
        string tweetLink = "http://twitter.com/intent/tweet";
        
        // The message is URL-escaped and sent as the "text" query parameter. OpenURL then hands it
        // to the platform's browser.
        string finalText = "My company reached value of "+GameController.getInstance().currentProfile.GetCompanyValue().ToString()+ " in Construction Simulator PRO 2017. Dare to beat my score?";
        
        Application.OpenURL(tweetLink 
			+ "?text=" + WWW.EscapeURL(finalText));
	}
}

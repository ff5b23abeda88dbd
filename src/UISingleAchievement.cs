/*
 * Fills one achievement row from its SingleAchievement when Build runs. Build sets the icon from
 * SpritesAtlas plus the name and description, and fires the "IsDone" animator trigger for finished
 * achievements.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class UISingleAchievement : MonoBehaviour 
{
   public Image icon;
   public Text achievementName;
   public Text achievementDescription;
            
   public SingleAchievement achievement;
   
   public Animator animator;
   
   
   public void Build()
   {
		// Without an achievement or a SpritesAtlas instance, nothing is filled, not even the text.
		if(achievement != null && SpritesAtlas.GetInstance()!=null)
		{
		    if(achievement.iconAtlas!=null && achievement.iconName!=null)
                icon.sprite = SpritesAtlas.GetInstance().GetSprite(achievement.iconAtlas, achievement.iconName);
                
            if(achievementName)
                achievementName.text = achievement.achievementName;
            
            if(achievementDescription)
                achievementDescription.text = achievement.achievementDescription;
            
            if(achievement.isDone && animator!=null)
                animator.SetTrigger("IsDone");
		}
   }
   
   
}

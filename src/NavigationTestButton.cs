/*
 * Restarts map navigation toward the quest target of the currently selected construction, which
 * must be set.
 */
using UnityEngine;

public class NavigationTestButton : MonoBehaviour {


    public void TestNavigation()
    {
        MapNavigation.GetInstance().StopNavigation();
        MapNavigation.GetInstance().StartNavigation(GameController.getInstance().currentSelectedConsruction.questTarget.position, true);
    }
	
}

/*
 * One row of the template selection list. Refresh shows the template's prefab path and size, and
 * shows the select button only when CanBuild allows it. SelectTemplate starts the building passed
 * to the panel under the "building" key, then goes back.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITemplateItem : MonoBehaviour
{
    public BuildingObject dataObject;
    public Text buildingName;
    public Text buildingSize;
    public GameObject selectButton;
    [HideInInspector]
    public UIPanelTempleSelection templateSelection;
    
    public void Refresh()
    {
        buildingName.text = dataObject.prefabPath.ToString();
        buildingSize.text = dataObject.buildingSize.ToString();
        
        if(dataObject.CanBuild())
	        selectButton.SetActive(true);
	    else
	        selectButton.SetActive(false);
    }
    
    public void SelectTemplate()
    {
        // Building starts only if the template can be built and the panel was opened with a
        // "building" entry. Back runs in every case.
        if(dataObject.CanBuild() && templateSelection.panelParams.ContainsKey("building"))
        {
            Building building = (Building)templateSelection.panelParams["building"];
            building.StartBuilding();    
        }
        UIManager.GetInstance().Back();
    } 
}

/*
 * Refills the template list each time the panel opens. The old rows are destroyed, then one
 * UITemplateItem row is created for each template in the Buildings singleton, with a back
 * reference to this panel for selection.
 */
using UnityEngine;

public class UIPanelTempleSelection : UIPanel
{
    public GameObject buildingUIPrefab;
    public RectTransform content;

	public override void Open ()
	{
		base.Open();


		//destroy objects in scroll
		int count = content.childCount;
		// Destroy takes effect at the end of the frame, so childCount and the indices stay valid
		// during this forward loop.
		for(int i = 0; i < count; ++i)
			Destroy(content.transform.GetChild(i).gameObject);


		foreach(BuildingObject buildingObject in Buildings.GetInstance().templates)
        {
		    GameObject obj = Instantiate(buildingUIPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		    obj.GetComponent<UITemplateItem>().dataObject = buildingObject;
		    obj.GetComponent<UITemplateItem>().templateSelection = this;
		    obj.GetComponent<UITemplateItem>().Refresh();
		    // Setting parent keeps the world transform, so the scale is reset afterwards to stop
		    // the content's scale from shrinking or growing each row.
		    obj.transform.parent = content;
		    obj.transform.localScale = Vector3.one;


        }
	} 

	public override void Build ()
	{

	}
}

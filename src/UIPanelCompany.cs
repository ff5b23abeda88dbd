/*
 * Company panel that, each time it opens, destroys its old rows and adds one UIBuildingItem per
 * entry in buildingSites. Each row is refreshed from its building before it is parented under
 * content and given a unit scale.
 */
using UnityEngine;

public class UIPanelCompany : UIPanel
{
    public GameObject buildingUIPrefab;
    public RectTransform content;

    public override void Open()
    {
        base.Open();

        int count = content.childCount;

        for (int i = 0; i < count; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }

        
        
        foreach (Building building in Buildings.GetInstance().buildingSites)
        {
            GameObject item = (GameObject)Instantiate(buildingUIPrefab, Vector3.zero, Quaternion.identity);
            item.GetComponent<UIBuildingItem>().dataObject = building;
            item.GetComponent<UIBuildingItem>().Refresh();
            item.transform.parent = content;
            item.transform.localScale = Vector3.one;
        }
    }

    public override void Build()
    {
        
    }
}

using UnityEngine;

/// <summary>
/// Vehicle shop panel; each Open rebuilds the list with one item per entry in vehiclesDataList.
/// </summary>
public class UIPanelShop : UIPanel
{
    public GameObject vehicleUIPrefab;
    public RectTransform content;

    public override void Open()
    {
        base.Open();
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        foreach (VehicleObjectData obj in VehiclesManager.GetInstance().vehiclesDataList)
        {
            GameObject item = (GameObject)Instantiate(vehicleUIPrefab, Vector3.zero, Quaternion.identity);
            item.GetComponent<UIVehicleItem>().dataObject = obj;
            item.GetComponent<UIVehicleItem>().Refresh();
            // Assigning parent keeps the world scale, so the local scale is reset to 1 afterwards.
            item.transform.parent = content;
            item.transform.localScale = Vector3.one;
        }
    }

    public override void Build()
    {
        
    }
}

/*
 * Base class for screen panels: subclasses supply Build, and Open and Close show or hide the
 * panel's first child rather than the object itself. A panel with no children does nothing on
 * either call. Open can take a dictionary that replaces panelParams. Closing a panel that is in
 * history queues it with UIManager.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class UIPanel : MonoBehaviour {

    [Header("Panel settings")] 
    public string scriptName = string.Empty;
    public bool isStatic = false;
    public bool cantBack = false;
    public bool isInHistory = true;
    public bool buildOnEnable = true;
    
    [SerializeField]
    public Dictionary<string, object> panelParams = new Dictionary<string, object>();
    [HideInInspector]
    public Dictionary<VehicleType, VehicleObject.VehicleLevel> vehicleTypes = new Dictionary<VehicleType, VehicleObject.VehicleLevel>();
    
    public GameObject selectedElement = null;

    public string panelName = null;

    public abstract void Build();

    public virtual void Open()
    {
        if(gameObject.transform.childCount > 0)
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
    }

    public void Open(Dictionary<string, object> param)
    {
        panelParams = param;
        Open();
    }

    public virtual void Close()
    {
        if(gameObject.transform.childCount > 0)
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            if(isInHistory)
                UIManager.GetInstance().AddToQueue(this);
        }
    }
}

/*
 * Task wrapper for a child Ground. Awake collects the additional objects and switches off those
 * flagged enableOnStart. Init enables the Ground and sets initGround before the base Init runs,
 * and LoadVariables forwards saved plot data to the Ground.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroundMonoTask : MonoTask {
    void Awake()
    {
        additionalStuffList.AddRange(additionalStuff);
        task = GetComponentInChildren<Ground>();

        foreach (AdditionalStuff aS in additionalStuffList)
        {
            if (aS.additionalObject != null && aS.enableOnStart)
            {
                aS.additionalObject.SetActive(false);
            }
        }
    }
    // Use this for initialization
    void Start () {
	}

    public override void Init(bool additionalObjects = true)
    {
        if(task == null)
        {
            task = GetComponentInChildren<Ground>();
        }

        if (task != null)
        {
            task.enabled = true;
            (task as Ground).initGround = true;
        }
        base.Init(additionalObjects);

    }

    public override void LoadVariables(PlotData pd)
    {
        task.LoadVariables(pd);
    }
}

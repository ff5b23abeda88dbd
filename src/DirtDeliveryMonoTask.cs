/*
 * Tracks how much dirt its building has had dug and delivered, and reports delivered divided by
 * dug as delivery progress. Both totals come from the "DugAmountChange" and "DirtDeliveredFrom"
 * events, filtered by the building's constructionID. Start subscribes once the event system
 * exists, and afterwards OnEnable and OnDisable re-add and remove the handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirtDeliveryMonoTask : MonoTask
{
    public Product product;

    private MgEventIntFloat dirtDeliveredFromInstance;
    private MgEventIntFloat dugAmountChangeInstance;
	public float deliveredDirtAmount = 0;
    public float currentAmountDug = 0;

    private void Awake()
    {
        task = GetComponentInChildren<Ground>();
    }
    public override void Init(bool additionalObjects = true)
    {
        base.Init(additionalObjects);
       
    }

    public override void End(bool skipped)
    {
       
    }

    IEnumerator Start()
    {
        build = GetComponentInParent<Building>();
        // Waits until the end of a frame, then fetches both events and adds the handlers,
        // repeating until MgEventSystem.instance is set.
        do
        {
            yield return new WaitForEndOfFrame();
            dirtDeliveredFromInstance = MgEvents<MgEventIntFloat>.instance["DirtDeliveredFrom"];
            dirtDeliveredFromInstance += HandleDirtDelivery;

            dugAmountChangeInstance = MgEvents<MgEventIntFloat>.instance["DugAmountChange"];
            dugAmountChangeInstance += HandleDirtAmountUpdate;


        } while (MgEventSystem.instance == null);
    }
    public override Transform SetQuestTarget()
    {

        // Keeps a target that already has a DirtFactory; otherwise takes the first DirtFactory
        // found in the scene.
        if (questTarget.GetComponent<DirtFactory>() == null)
        {
            questTarget = FindObjectOfType<DirtFactory>().transform;
        }
        return questTarget;
    }

    void OnDisable()
    {
        build = GetComponentInParent<Building>();
        if (dirtDeliveredFromInstance != null)
        {
            dirtDeliveredFromInstance -= HandleDirtDelivery;
        }
        if (dugAmountChangeInstance != null)
        {
            dugAmountChangeInstance -= HandleDirtAmountUpdate;
        }
    }

    void OnEnable()
    {
        build = GetComponentInParent<Building>();
        // These references stay null until Start has fetched the events, so the first enable
        // subscribes nothing.
        if (dirtDeliveredFromInstance != null)
        {
            dirtDeliveredFromInstance += HandleDirtDelivery;
        }
        if (dugAmountChangeInstance != null)
        {
            dugAmountChangeInstance += HandleDirtAmountUpdate;
        }
    }

    public void HandleDirtDelivery(int building, float deliveredAmount)
    {
        if(build.constructionID == building)
        {
            deliveredDirtAmount += deliveredAmount;
            // Progress is reported only once some dirt has been dug. For example, 30 delivered of
            // 60 dug gives 0.5.
            if(currentAmountDug != 0)
            {
              build.DeliveryProgress(scriptableObject, product, deliveredDirtAmount / currentAmountDug);
            }
        }
    }
    public void HandleDirtAmountUpdate(int building, float newAmountDug)
    {
        if (build.constructionID == building)
        {
            // The value is added to the total, so each event carries an increment of the dug
            // amount.
            currentAmountDug += newAmountDug;
            build.DeliveryProgress(scriptableObject, product, deliveredDirtAmount / currentAmountDug);
        }
    }


    public override void LoadVariables(PlotData pd)
    {
        // Restores both totals without reporting progress; the next matching event reports it.
        currentAmountDug = pd.amountOfDirtDug;
        deliveredDirtAmount = pd.amountOfDirtDelivered;
    }
}

/*
 * Serializable set of per-material delivery counts. returnAllValues copies them into a new array,
 * wool through concrete in declaration order, without glass.
 */
using UnityEngine;


[System.Serializable]
public class DeliveryProducts {

    public int wool,
                woodenPlanks,
                woodenLogs,
                osb,
                bricks,
                concrete,
                glass;

    public DeliveryProducts()
    {

    }


    public int[] returnAllValues()
    {
        int[] values = new int[] { wool, woodenPlanks, woodenLogs, osb, bricks, concrete };

        return values;
    }
}

/*
 * Checks every object tagged "Trailer" for a TrailerConector and records whether any connected
 * flatbed or lowbed exists. The toggle is switched off when none is connected. ButtonChecker never
 * switches it on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISemiTruckButton : MonoBehaviour 
{
    public Toggle button;

    public bool rampButon;

    public bool TrailerLowBed;
    public bool TrailerFlatBed;

    public int nullNumb;
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}

    public void ButtonChecker()
    {
        nullNumb = 0;
        TrailerLowBed = false;
        TrailerFlatBed = false;

        foreach (GameObject item in GameObject.FindGameObjectsWithTag("Trailer"))
        {
            TrailerConector conector = item.GetComponentInChildren<TrailerConector>();
            if (conector != null)
            {
                // Counts tagged trailers that have a connector. The counter is reset at each
                // check.
                nullNumb += 1;
                if (conector.conected && conector.flatbed)
                {
                    TrailerFlatBed = true;
                }
                if (conector.conected && conector.flatbed == false)
                {
                    TrailerLowBed = true;
                }
            }
        }
        // Either zero connectors or zero connected trailers turns the toggle off.
        if (nullNumb == 0)
            button.isOn = false;
        else if (TrailerLowBed == false && TrailerFlatBed == false)
            button.isOn = false;
    }
}

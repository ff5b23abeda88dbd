/*
 * Connects UI controls to cement handling. A toggle starts or stops adding cement at the connected
 * ConcreteSpawnPoint, TurnOnOff shows or hides a button, and KeyDown and KeyUp send SteeringEvent
 * with this component's eventName.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICementDistributor : MonoBehaviour
{
    public string eventName;

    public bool isPositive = true;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public Toggle toggle;
    public ConcreteSpawnPoint conreteDeler;
    public GameObject button;
    /// <summary>
    /// Does nothing while no spawn point is connected.
    /// </summary>
    public void ToggleChanged()
    {

        if (toggle.isOn)
        {
            if (conreteDeler != null)
                conreteDeler.AddCement();
        }
        else
        {
            if (conreteDeler != null)
                conreteDeler.StopAddingCement();
        }
    }

    /// <summary>
    /// Only switches the toggle off. Any stop beyond that depends on ToggleChanged being bound to
    /// the toggle.
    /// </summary>
    public void StopConcrete()
    {
        toggle.isOn = false;
    }

    public void TurnOnOff(bool t)
    {
        button.SetActive(t);
    }

    /// <summary>
    /// A false flag disconnects whatever spawn point is current and ignores the passed object.
    /// </summary>
    public void ConnectDeler(bool t, ConcreteSpawnPoint ob)
    {
        if (t)
        {
            conreteDeler = ob;
        }
        else
        {
            conreteDeler = null;
        }
    }

    /// <summary>
    /// Sends +1 or -1 depending on isPositive. For ChangeMode, a positive value puts ConcreteMixer
    /// into work mode and a negative value into drive mode.
    /// </summary>
    public void KeyDown()
    {
        if (isPositive)
        {
            MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 1f);
        }
        else
        {
            MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, -1f);
        }
    }

    public void KeyUp()
    {
        // Sends 0 on release. ConcreteMixer.ReceiveInput ignores zero values for both Cargo and
        // ChangeMode.
        MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 0);
    }
}

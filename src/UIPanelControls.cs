/*
 * Vehicle controls panel. Enabling it hides every mode button and subscribes UpdateControls, whose
 * body is empty, to Vehicle.OnVehicleActive, and disabling unsubscribes. SwitchCamera and
 * SwitchVehicle pass through to the Player instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class UIPanelControls : UIPanel
{
    [System.Serializable]
    public class UIVehicleModes
    {
        /// <summary>
        /// A button paired with a vehicle state. Init deactivates it.
        /// </summary>
        public GameObject button;
        public Vehicle.VehicleState mode;
    }

    public enum Test { T1, T2 }

    public List<UIVehicleModes> modeButtons;

    public void OnEnable()
    {
        Init();
        Vehicle.OnVehicleActive += UpdateControls;
    }

    public void OnDisable()
    {
        Vehicle.OnVehicleActive -= UpdateControls;
    }

    public void Init()
    {
        foreach (UIVehicleModes uIVehicleMode in modeButtons)
        {
            uIVehicleMode.button.SetActive(false);
        }
    }

    public void UpdateControls(Vehicle vehicle)
    {
    }

    public void SwitchCamera()
    {
        Player.GetInstance().SwitchCamera();
    }

    public void SwitchVehicle()
    {
        Player.GetInstance().SwitchVehicle();
    }

    public override void Build()
    {
        
    }
}

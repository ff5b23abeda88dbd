/*
 * Spreads AI car updates over physics steps in round-robin order. Cars add themselves with
 * LogVehicleAi when they activate and remove themselves with LogOutVehicleAi when they deactivate.
 * Each FixedUpdate serves at most mMaxCallsPerUpdate cars, starting from a cursor that carries
 * over between steps and wraps to zero once it passes the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class AiControlManager : MonoBehaviour
{
    /// <summary>
    /// Cursor into mVehicleAis that survives between steps. For example, with 12 cars and a limit
    /// of 5, successive steps serve cars 0–4, 5–9 and 10–11, and then the cursor wraps to 0.
    /// </summary>
    private int index = 0;
    private List<VehicleAIControlHigh> mVehicleAis = new List<VehicleAIControlHigh>();
    private int mMaxCallsPerUpdate = 5;

    private static AiControlManager instance = null;
    public static AiControlManager GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<AiControlManager>();
        }
        return instance;
    }

    public void LogVehicleAi(VehicleAIControlHigh vehAi)
    {
        mVehicleAis.Add(vehAi);
    }

    public void LogOutVehicleAi(VehicleAIControlHigh vehAi)
    {
        mVehicleAis.Remove(vehAi);
    }

    public List<VehicleAIControlHigh> GetAIVehicle(){
        return mVehicleAis;
    }

	private void FixedUpdate()
	{      
        for(int i = 0; i < mMaxCallsPerUpdate && index < mVehicleAis.Count; i++)
        {
            if(mVehicleAis.Count > index){
                mVehicleAis[index].AiControl();
            }

            // AiControl can deactivate the car, and deactivation removes it from the list, so the
            // list may have shrunk under the cursor.
            if(index >= mVehicleAis.Count){
                break;
            }
    
            mVehicleAis[index].checkSteering++;
            
            // A car away from the player recomputes steering only when its counter is divisible by
            // checkInterval. After the reset to 1, that next happens on the third visit, because
            // the counter climbs 2, 3, 4.
            if (mVehicleAis[index].inPlayerRange)
            {
                mVehicleAis[index].AdjustSteeringValues();
                mVehicleAis[index].SteerPhysics();
            }
            else if ( mVehicleAis[index].checkSteering % VehicleAIControlHigh.checkInterval == 0 )
            {
                mVehicleAis[index].AdjustSteeringValues();
                mVehicleAis[index].checkSteering = 1;
            }
            index++;
        }

        if(index >= mVehicleAis.Count){
            index = 0;
        }
	}
}

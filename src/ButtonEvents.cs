/*
 * Sends steering input on the shared "SteeringEvent" channel under eventName: +1 on press (−1 when
 * isPositive is false) and 0 on release. Input comes from public KeyDown/KeyUp calls or, each
 * frame, from the keyboard key named in keyName.
 */
using UnityEngine;

public class ButtonEvents : MonoBehaviour
{	
	public string eventName;	
	public string keyName;	
	public bool isPositive = true;
	
	public void KeyDown()
	{
		if(isPositive)
		{	MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 1);	}
		else
		{	MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, -1);	}
	}
	
	public void KeyUp()
	{
		MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 0);	
	}

	void Update()
	{
		// An empty keyName turns keyboard polling off, leaving only the KeyDown and KeyUp calls.
		if(keyName != string.Empty)
		{
			if(Input.GetKeyDown(keyName))
			{			
				if(isPositive)
				{	MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 1);	}
				else
				{	MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, -1);	}
			}
			
			if(Input.GetKeyUp(keyName))
			{			
				MgEvents<MgEventStringFloat>.instance["SteeringEvent"].Run(eventName, 0);	
			}
		}
	}	
}

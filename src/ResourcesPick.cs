/*
 * StepBehavior subclass that overrides StartStep and FinishStep and exposes a vehicleNeeded
 * VehicleObject field.
 */
using UnityEngine;

public class ResourcesPick : StepBehavior {

	public VehicleObject vehicleNeeded;

	public override void StartStep ()
	{
	}

	public override void FinishStep ()
	{
	}
}

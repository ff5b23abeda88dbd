/*
 * Forwards phase Init and Cleanup to its DigHole, passing itself so the hole can finish the phase.
 */
using UnityEngine;

public class DiggingPhase : BuildingPhaseObject
{
    public DigHole digHoleScript;

    public override void Init()
    {
        digHoleScript.Init(this);
    }

    public override void Cleanup()
    {
        digHoleScript.Cleanup();
    }
}

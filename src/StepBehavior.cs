/*
 * Base component for a building phase step, with empty StartStep and FinishStep hooks for
 * subclasses.
 */
using System;
using UnityEngine;

[Serializable]
public class StepBehavior : MonoBehaviour
{
    public BuildingPhaseStep stepObject;

    public virtual void StartStep()
    {

    }
    public virtual void FinishStep()
    {

    }
}

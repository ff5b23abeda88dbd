/*
 * Vehicle type that accepts every mode change, does nothing when the mode changes and leaves its
 * fixed update at once when inactive; it caches its Animator on Awake.
 */
using UnityEngine;

public class Mixer : Vehicle
{
    private Animator _animator;
    private float mainArmMove;
    private float smallArmMove;

    public Transform body;
    public Transform arm_2;
    public Transform arm_3;
    public Transform arm_4;
    public float animationSpeed = 10f;

    float distance = 1f;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public override void ModeChanged(VehicleState currentMode)
    {

    }

    public override bool CanChangeMode(VehicleState mod)
    {
        return true;
    }

    #region Fixed Update Methods


    void FixedUpdate()
    {
        if (!isActive)
            return;
    }

    #endregion
}

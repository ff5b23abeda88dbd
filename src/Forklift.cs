/*
 * Moves a forklift's fork and arm from input values that FixedUpdate applies on each physics step
 * while not paused. Raising stops at forkMaxHeight. Lowering first tests an overlap box at
 * checkBoxTransform and stops if any hit collider belongs neither to a DragableObject nor to the
 * forklift's own rigidbody. Arm rotation accumulates into currentAngle, which ForkTrigger reads
 * through CurrentAngle, and ForkTrigger also calls SetToolCameraLocked as loads come and go.
 */
using UnityEngine;

public class Forklift : Vehicle
{
    private Animator _animator;
    public Transform fork;
    [Header("Rotation")]
    public float lowerLimit = 0;
    public float upperLimit = 0;
    public Transform rotatingArm;
    [Header("Forklift")]
    public float animationSpeed = 10;
    public int toolCamIndex;

    public float forkMovementSpeed = 2f;
    public float armRotationSpeed = 2f;

    public float forkMaxHeight = 1.8f;
    public ForkTrigger forkTrigger;

    private float forkMovement = 0f;
    private float armRotation = 0f;
    public float forkMinHeight = 0.0f;

    private JointSpring js = new JointSpring();

    private float currentAngle = 0f;
    public Transform checkBoxTransform;
    private Collider[] results;

    public override void Start()
    {
        base.Start();

        // OverlapBoxNonAlloc fills at most these ten slots, so any further overlapping colliders
        // are not checked.
        results = new Collider[10];

        if (forkTrigger == null)
        {
            forkTrigger = GetComponentInChildren<ForkTrigger>();
        }

    }

    protected override void ReceiveInput(string name, float value)
    {
        // While paused, the last values are kept, but FixedUpdate returns before using them.
        if(!isPaused)
        {
            switch (name)
            {
                case "armMovement":
                    forkMovement = value;
                    break;
                case "armRotation":
                    armRotation = value;
                    break;
            }
        }
    }

    public override bool CanChangeMode(VehicleState mod)
    {
        switch (mod)
        {
            case VehicleState.Active: break;
            case VehicleState.None: break;
        }
        // Every mode change is allowed.
        return true;
    }
    
    protected override void StartVehicle()
    {
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("Forklift");
    }

    public float CurrentAngle
    {
        get { return currentAngle; }
    }

    void FixedUpdate()
    {
        if (isPaused)
        {
            return;
        }
        if (forkMovement > 0)
        {
            if (fork.transform.localPosition.y < forkMaxHeight)
            {
                // Per-step height change: with forkMovementSpeed 2, full input 1 and a 0.02 s
                // step, the fork moves 0.004 units.
                float move = Time.deltaTime * forkMovementSpeed * Mathf.Abs(forkMovement) /10;
                if (!float.IsInfinity(move) && !float.IsNaN(move))
                {
                    fork.transform.localPosition += new Vector3(0, move, 0);
                }
            }
        }
        if (forkMovement < 0)
        {
            if (results == null)
            {
                results = new Collider[10];
            }
            if (fork.transform.localPosition.y > forkMinHeight)
            {
                // Half of the box transform's local scale serves as the half extents; mask -1
                // covers all layers, and trigger colliders are ignored.
                int cols = Physics.OverlapBoxNonAlloc(checkBoxTransform.position, checkBoxTransform.localScale / 2, results, checkBoxTransform.rotation, -1, QueryTriggerInteraction.Ignore);
                bool canLower = true;
                DragableObject drago = null;
                for (int i = 0; i < cols; i++)
                {
                    drago = results[i].GetComponentInParent<DragableObject>();
                    if (drago == null && results[i].attachedRigidbody != _rigidbody)
                    {
                        canLower = false;
                    }
                }
                if (canLower)
                {
                    float move = Time.deltaTime * forkMovementSpeed * Mathf.Abs(forkMovement) / 10;
                    if (!float.IsInfinity(move) && !float.IsNaN(move))
                    {
                        fork.transform.localPosition -= new Vector3(0, move, 0);
                    }
                }
            }
            
        }
        if (armRotation != 0)
        {
            float rot = armRotation * armRotationSpeed* Time.deltaTime;

            // Both bounds are strict, and a step that would cross one is dropped whole: with
            // limits 0 and 30, angle 29.9 and rot 0.2, the arm does not move.
            if (currentAngle + rot > lowerLimit && currentAngle+rot < upperLimit)
            {
                currentAngle += rot;
                rotatingArm.Rotate(Vector3.right * rot, Space.Self);
            }
        }
    }

    public void SetToolCameraLocked(bool locked)
    {
        if (GameController.getInstance().currentVehicle == this)
        {
            // Only the current vehicle's tool camera point is touched. Locking it while that view
            // is in use switches to the default camera and hides wiesiek.
            cameraPoints[toolCamIndex].isLocked = locked;
            if (locked)
            {
                var ecc = GameController.getInstance().cameraController;
                if (ecc != null && ecc.mode == EVP.VehicleCameraController.Mode.CameraPoint && ecc.CurrentPointIndex == toolCamIndex)
                {
                    ecc.SetDefaultCamera();
                    if (GameController.getInstance().currentVehicle.wiesiek != null)
                    {
                        GameController.getInstance().currentVehicle.wiesiek.SetActive(false);
                    }
                }
            }
        }
    }
}

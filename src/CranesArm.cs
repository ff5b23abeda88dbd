/*
 * Moves one piece of a linked chain of arm pieces between a lower and an upper limit, and passes
 * control to the next or previous piece when a limit is reached.
 */
using UnityEngine;

public class CranesArm : MonoBehaviour {
    private Rigidbody rig;
    public Transform upperLimit;
    public Transform lowerLimit;
    [HideInInspector] public Transform target;
    public CranesArm next;
    public CranesArm previous;
    public float minDist = 0.1f;

    void Awake () {
        if (lowerLimit == null) {
            // Without a lower limit the previous arm's position is used, so the first arm needs
            // one set.
            lowerLimit = previous.transform;
        }
        target = transform;
    }

    void Start () {
        rig = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Moves at most |speed| units toward the limit chosen by the sign; callers keep the returned
    /// arm as the active one.
    /// </summary>
    public CranesArm Move (float speed) {
        if (speed > 0) {
            target = upperLimit;
        } else {
            target = lowerLimit;
        }
        Vector3 pos = Vector3.MoveTowards(transform.position, target.position, Mathf.Abs(speed));
        transform.position = pos;
        
        if (transform.position == target.position) {
            if (speed < 0) {
                if (previous != null) {
                    target = previous.transform;
                    return previous;
                }
            } else if (speed > 0) {
                if (next != null) {
                    target = next.transform;
                    return next;
                }
            }
        }
        return this;
    }

    public bool ResetPosition () {
        if (lowerLimit != null) {
            transform.position = lowerLimit.position;
        }
        return (previous != null);
    }
}

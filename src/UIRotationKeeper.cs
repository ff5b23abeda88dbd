/*
 * Resets the world rotation to zero every frame, so the object stays upright whatever its parents
 * do.
 */
using UnityEngine;

public class UIRotationKeeper : MonoBehaviour 
{
    void Update()
    {
        transform.eulerAngles = Vector3.zero;
    }
}

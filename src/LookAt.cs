/*
 * Turns toward objectToLookAt once every framesPerRefresh frames, which must be nonzero.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    public Transform objectToLookAt;
    public int framesPerRefresh;

    void Update()
    {
        if (Time.frameCount % framesPerRefresh == 0)
        {
            transform.LookAt(objectToLookAt.transform.position);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;

/// <summary>
/// Ties a DragableObject to this point with rope instances spawned from ropePrefab. Connect creates
/// one rope per target object and StartCoroutine activates them. DisconnectAll notifies the
/// product, destroys the ropes and clears the list so a new Connect can run.
/// </summary>
public class RopeConnector : MonoBehaviour
{
    public DragableObject curDragableProduct;
    public float acceptedAngle;
    public float angles = 2;
    public Transform parent;
    [SerializeField]
    GameObject ropePrefab;
    List<UltimateRope> connectedRopes = null;

    public void Connect(DragableObject p, GameObject[] toConnect)
    {
        // The angle is measured between the directions from this point to the parent and to the
        // product. Connections below acceptedAngle are ignored.
        float angle = Vector3.Angle(transform.position - parent.position, transform.position - p.transform.position);
        if (angle < acceptedAngle)
            return;

        if (connectedRopes == null)
            connectedRopes = new List<UltimateRope>();

        // Only one set of ropes can exist at a time; further calls do nothing until DisconnectAll
        // empties the list.
        if(connectedRopes.Count == 0
            && toConnect != null && ropePrefab != null)
        {
            curDragableProduct = p;

            float length = -1;
            // Every rope gets the longest distance to any target. Links are ceil(length*8), so a
            // length of 2.3 gives 19 links.
            foreach (var o in toConnect)
            {
                float newLength = Vector3.Distance(transform.position, o.transform.position);
                if (newLength > length)
                    length = newLength;
            }
            foreach (var o in toConnect)
            {
                GameObject ropeObject = GameObject.Instantiate(ropePrefab);
                UltimateRope rope = ropeObject.GetComponent<UltimateRope>();
                if (rope != null)
                {
                    rope.RopeStart = this.gameObject;
                    rope.RopeNodes[0].goNode = o;
                    rope.RopeNodes[0].fLength = length;
                    rope.RopeNodes[0].nNumLinks = Mathf.CeilToInt(length*8);
                    rope.RopeNodes[0].eColliderType = UltimateRope.EColliderType.Capsule;
                    rope.RopeNodes[0].nColliderSkip = 1;
                    rope.RopeNodes[0].bIsCoil = false;
                    // Infinite break force and torque keep the joints from breaking under load.
                    rope.LinkJointBreakForce = Mathf.Infinity;
                    rope.LinkJointBreakTorque = Mathf.Infinity;
                    rope.EventsObjectReceiver = this.gameObject;
                    connectedRopes.Add(rope);
                    
                    
                }
            }
            
            StartCoroutine(RegenerateRopes());
        }
        
    }

    public IEnumerator RegenerateRopes()
    {
        foreach (UltimateRope r in connectedRopes)
        {
            // Waiting for end of frame before each rope spreads the regeneration out, one rope per
            // frame.
            yield return new WaitForEndOfFrame();
            r.Regenerate(false);
            r.enabled = true;
            r.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Takes the rope event's argument, ignores it and performs the parameterless disconnect.
    /// </summary>
    public void DisconnectAll(UltimateRope.RopeBreakEventInfo rbei)
    {
        DisconnectAll();
    }

    public void DisconnectAll()
    {
        if(curDragableProduct != null)
            curDragableProduct.OnDisconnect();
        curDragableProduct = null;
        
        if(connectedRopes != null)
        {
            foreach (UltimateRope rope in connectedRopes)
                Destroy(rope.gameObject);
            connectedRopes.Clear();
        }
        
        
    }
}

/*
 * Component that attaches a ResourcesObject reference to a game object.
 */
using UnityEngine;

public class Resource : MonoBehaviour {

    public ResourcesObject resourceObject;

}

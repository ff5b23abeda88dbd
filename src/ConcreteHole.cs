using UnityEngine;

public class ConcreteHole : MonoBehaviour
{
    public Transform groundBottom;
    public GameObject concreteBoxPref;

    // Use this for initialization
    void Start()
    {
        // Throws if either object lacks a MeshRenderer.
        Bounds groundBounds = groundBottom.GetComponent<MeshRenderer>().bounds;
        Bounds boxBounds = concreteBoxPref.GetComponent<MeshRenderer>().bounds;
    }

    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Swaps between packed and unpacked mesh objects as the snappable object connects and disconnects.
 * It also toggles the inherited lineConnector renderer.
 */
using UnityEngine;

public class PackedSnappableObject : SnappableObject
{
    public GameObject[] packedMeshes;
    public GameObject[] unpackedMeshes;

    protected override void Awake()
    {
        // Runs before base.Awake, so the packed look is set before the base class initialises.
        ChangeMesh(false);
        base.Awake();
    }

    public override void OnConnect(bool transport = false)
    {
        // During transport the object connects but keeps its packed meshes.
        if (!transport)
        {
            ChangeMesh(true);
        }
        if (lineConnector != null)
        {
            lineConnector.SwitchRenderer(true);
        }
        base.OnConnect(transport);
    }

    public override void OnDisconnect()
    {
        if (lineConnector != null)
        {
            lineConnector.SwitchRenderer(false);
        }
        ChangeMesh(false);
        base.OnDisconnect();
    }

    private void ChangeMesh(bool showUnpacked)
    {
        for (int i=0; i<packedMeshes.Length; i++)
        {
            packedMeshes[i].SetActive(!showUnpacked);
        }
        for (int i = 0; i < unpackedMeshes.Length; i++)
        {
            unpackedMeshes[i].SetActive(showUnpacked);
        }
    }
}

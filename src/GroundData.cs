using UnityEngine;

/// <summary>
/// Asset holding the mesh and vertex-link data for one ground. Its arrays are hidden from the
/// Inspector and filled from code.
/// </summary>
public class GroundData : ScriptableObject
{
    [System.Serializable]
    public struct MeshesData
    {
        public Vector3[] verts;
        public int[] triangles;
    }

    /// <summary>
    /// Vertex indices are ushort, so one mesh can address at most 65536 vertices.
    /// </summary>
    [System.Serializable]
    public struct VertLinks
    {
        public ushort[] connections; //Punkty lacza bezposrednie do kazdego punkut ktore do niego przynaleza, klucz to index tablicy który jest pozycja Vertex w tablicy pointsTmp, a wartosci tablicy connections to indexy z tablicy pointsTmp z vertami ktore sa polaczone do klucza
    }

    [HideInInspector]
    public string groundName;
    [HideInInspector]
    public GroundData.VertLinks[] links;
    [HideInInspector]
    public GroundData.VertLinks[] points;
    [HideInInspector]
    public GroundData.MeshesData[] meshes;
    [HideInInspector]
    public GroundData.VertLinks[] trianglesOther;
    [HideInInspector]//ile jest obwódek do usuniecia w ground corrector
    public int howManyParts;

    public bool isOverridable;
}

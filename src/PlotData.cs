/*
 * Carries one plot's save state: ownership, the plot and project assets, construction progress and
 * building stats. BuildingSaveData.PackData fills it, and ES2UserType_PlotData writes and reads
 * it. Most members are plain properties over private fields with no checks; plotObject is the
 * exception, since it can be set only once.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlotData
{
    public bool owned;
    public bool finishedBuilding;

    private PlotObject m_plotObject;
    private BuildingProject m_project;

    public int constructionID;
    private float[] m_groundVerts;           //Array contains all vert heights of Ground Plane
    private float m_amountOfDirtDug;         //Needed if you are in Digging or Rolling Task
    private float m_amountOfDirtDelivered;   //Needed if you are in Delivering Dirt Task. All other states should rely on ground vert heights

    private float m_deliveredBricks;
    /// <summary>
    /// visibleWalls, snappable and unsnapped hold GameObject names. unsnappedPos and unsnappedRot
    /// line up by index with unsnapped when positions were saved.
    /// </summary>
    private string[] m_visibleWalls;
    private string[] m_snappable;
    private string[] m_unsnapped;
    private Vector3[] m_unsnappedPos;
    private Quaternion[] m_unsnappedRot;

    private float[] m_concreteVerts;
    private float[] m_bulldozingGroundVerts;
    /// <summary>
    /// Keyed by a brick wall's monoTaskQueue, with the number of bricks delivered to that wall as
    /// the value.
    /// </summary>
    private Dictionary<byte, byte> m_bricksDict;
    /// <summary>
    /// Per-product delivery counts, taken from RoofBuilding during a roof task.
    /// </summary>
    public int[] productsDeliveredToRoof;

    private ConstructionTask m_currentTask;
    private byte m_currentTaskQueue;
    public float cementUsed;
    public float currentPhaseCementUsed;
    public int timeSpent;
    /// <summary>
    /// Replaced on every PackData call; the writer creates one if it is still null.
    /// </summary>
    public BuildingStats stats;

    /// <summary>
    /// Holds a single space when the last gather found no static vehicle.
    /// </summary>
    public string staticVehicleConnected;

    public bool craneDelivered;

    [SerializeField]
    public ushort amountToRoll;
    
    /// <summary>
    /// Range affects only the Unity inspector slider. Values set in code or read from a save are
    /// not clamped to 0–100.
    /// </summary>
    [SerializeField]
    [Range(0f, 100f)]
    public int skillDigging;
    
    [SerializeField]
    [Range(0f, 100f)]
    public int skillTransporting;
    
    [SerializeField]
    [Range(0f, 100f)]
    public int skillRolling;
    
    [SerializeField]
    [Range(0f, 100f)]
    public int skillPickingUp;
    
    [SerializeField]
    [Range(0f, 100f)]
    public int skillCementFilling;
    
    public int skipsUsed;
    /// <summary>
    /// resetDate and deadline are always serialized, even for unowned or finished plots.
    /// </summary>
    public long resetDate;
    public long deadline;
    private QuestProject m_qProject;

    /// <summary>
    /// Both constructors leave the plot unowned. The Plot overload writes m_plotObject directly, so
    /// later assignments through plotObject are ignored.
    /// </summary>
    public PlotData()
    {
        m_plotObject = null;
        owned = false;
    }
    public PlotData(Plot p)
    {
        m_plotObject = p.plotObj;
        owned = false;
    }
    public PlotObject plotObject
    {
        get
        {
            return m_plotObject;
        }
        set
        {
            // Write-once: a value is stored only while none is set. Example: after PlotData(p),
            // setting plotObject to another asset leaves p.plotObj in place.
            if (m_plotObject == null)
            {
                m_plotObject = value;
            }
        }
    }

    public BuildingProject project
    {
        get
        {
            return m_project;
        }
        set
        {
            m_project = value;
        }
    }

    /// <summary>
    /// Like the other plain properties below, this returns and stores the array itself, with no
    /// copy and no null check.
    /// </summary>
    public float[] groundVerts
    {
        get
        {
            return m_groundVerts;
        }

        set
        {
            m_groundVerts = value;
        }
    }

    public float amountOfDirtDug
    {
        get
        {
            return m_amountOfDirtDug;
        }

        set
        {
            m_amountOfDirtDug = value;
        }
    }

    public float amountOfDirtDelivered
    {
        get
        {
            return m_amountOfDirtDelivered;
        }

        set
        {
            m_amountOfDirtDelivered = value;
        }
    }

    public float deliveredBricks
    {
        get
        {
            return m_deliveredBricks;
        }

        set
        {
            m_deliveredBricks = value;
        }
    }

    public string[] visibleWalls
    {
        get
        {
            return m_visibleWalls;
        }

        set
        {
            m_visibleWalls = value;
        }
    }

    public string[] snappable
    {
        get
        {
            return m_snappable;
        }

        set
        {
            m_snappable = value;
        }
    }

    public string[] unsnapped
    {
        get
        {
            return m_unsnapped;
        }

        set
        {
            m_unsnapped = value;
        }
    }

    public Vector3[] unsnappedPos
    {
        get
        {
            return m_unsnappedPos;
        }

        set
        {
            m_unsnappedPos = value;
        }
    }

    public Quaternion[] unsnappedRot
    {
        get
        {
            return m_unsnappedRot;
        }

        set
        {
            m_unsnappedRot = value;
        }
    }

    public float[] concreteVerts
    {
        get
        {
            return m_concreteVerts;
        }

        set
        {
            m_concreteVerts = value;
        }
    }

    public float[] bulldozingGroundVerts
    {
        get
        {
            return m_bulldozingGroundVerts;
        }

        set
        {
            m_bulldozingGroundVerts = value;
        }
    }
    public Dictionary<byte, byte> bricksDict
    {
        get
        {
            return m_bricksDict;
        }

        set
        {
            m_bricksDict = value;
        }
    }

    public ConstructionTask currentTask
    {
        get
        {
            return m_currentTask;
        }

        set
        {
            m_currentTask = value;
        }
    }

    public byte currentTaskQueue
    {
        get
        {
            return m_currentTaskQueue;
        }

        set
        {
            m_currentTaskQueue = value;
        }
    }

    public QuestProject qProject
    {
        get
        {
            return m_qProject;
        }

        set
        {
            m_qProject = value;
        }
    }
}

/*
 * Holds a saved object's position, rotation and string variables behind getters that return
 * defaults instead of null; an unset position reads as Vector3.zero.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameObjectData
{
    [SerializeField]
    Vector3? m_position = null; //make it null as default

    Quaternion m_rotation;

    Dictionary<string, string> m_variables;

    public Vector3 position
    {
        get
        {
            return m_position.HasValue ? m_position.Value : Vector3.zero;
        }
        set
        {
            m_position = value;
        }
    }

    public Quaternion rotation
    {
        get
        {
            // Rotation is reported only once a position has been set, so setting rotation alone
            // still reads as identity.
            return m_position.HasValue ? m_rotation : Quaternion.identity;
        }
        set
        {
            m_rotation = value;
        }
    }

    public Dictionary<string, string> variables
    {
        get
        {
            // A null store yields a fresh empty dictionary on each call, so entries added to the
            // returned dictionary are not kept.
            return m_variables != null ? m_variables : new Dictionary<string,string>();
        }
        set
        {
            if (value == null)
            {
                m_variables = new Dictionary<string, string>();
            }
            else
            {
                // The setter copies the incoming dictionary, so later changes to the caller's
                // dictionary don't reach this object.
                m_variables = new Dictionary<string, string>(value);
            }
        }
    }
}

/*
 * Vehicle subtype with an empty public constructor and no members of its own.
 */
using UnityEngine;

public class TrailerTool : Vehicle
{
    public TrailerTool()
    {
        
    }
}

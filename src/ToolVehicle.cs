/*
 * A vehicle that carries one attachable tool at a time. OnConnectTool and DisconnectTool keep
 * currentTool and the connectorTool collider in step, the collider being enabled only while no
 * tool is attached. ChangeTool swaps to a given tool or cycles through the tools in the
 * GameController list that accept this vehicle, and FindMatchingTools returns that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToolVehicle : Vehicle
{
    [Header("ToolVehicle")]
    public Tool currentTool;

    public Transform toolParent;
    public Vector3 connectionOffset;

    public Collider connectorTool;
    [Tooltip("Tool ktory mozna podlaczyc tylko do tego Vehicla. Potrzebne do resetowania tooli i gdy inny pojazd chce zabrac \"currentTool\" tego pojazdu (wtedy do \"this\"podlaczany jest \"defaultTool\")")]
    public Tool defaultTool;

    public virtual void OnConnectTool(Tool tool)
    {
        currentTool = tool;
        connectorTool.enabled = false;
    }

    public virtual void DisconnectTool()
    {
        if(currentTool != null)
        {
            currentTool.OnDisconnect();
            currentTool = null;
            connectorTool.enabled = true;
        }
    }

    public void ChangeTool(Tool newTool)
    {
        // An incompatible newTool leaves the current tool attached, since disconnecting happens
        // only after this check.
        if(newTool.CanConnectToVehicle(this))
        {
            DisconnectTool();
            newTool.Connect(this);
        }
    }

    /// <summary>
    /// Cycles to the next compatible tool after currentTool in GameController order, wrapping
    /// round: with compatible A, B, C and B attached, C is connected; with C attached, the loop
    /// ends with isTargetTool still set and A is connected. With only one compatible tool, nothing
    /// changes.
    /// </summary>
    public void ChangeTool()
    {
        Tool tool = null;
        bool isTargetTool = false;
        Tool tmpTool = null;

        for (int i = 0; i < GameController.getInstance().tools.Count; i++)
        {
            tmpTool = GameController.getInstance().tools[i];
            if (tmpTool.CanConnectToVehicle(this))
            {
                if (currentTool != null)
                {
                    if (currentTool == tmpTool)
                    {
                        isTargetTool = true;
                        continue;
                    }
                    
                    // tool keeps the first compatible tool other than the current one, the
                    // wrap-around target.
                    if(tool == null)
                    {
                        tool = tmpTool;
                    }

                    if (isTargetTool)
                    {
                        DisconnectTool();
                        tmpTool.Connect(this);
                        isTargetTool = false;
                        break;
                    }
                }
                else
                {
                    // With no tool attached, each compatible tool met in this branch is connected.
                    DisconnectTool();
                    tmpTool.Connect(this);
                    continue;
                }
            }
        }

        if(isTargetTool && tool != null)
        {
            DisconnectTool();
            tool.Connect(this);
        }
    }

    public List<Tool> FindMatchingTools()
    {
        List<Tool> tools = new List<Tool>();

        for (int i = 0; i < GameController.getInstance().tools.Count; i++)
        {
            if(GameController.getInstance().tools[i].CanConnectToVehicle(this))
            {
                tools.Add(GameController.getInstance().tools[i]);
            }
        }

        return tools;
    }
}

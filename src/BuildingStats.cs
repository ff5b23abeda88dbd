/*
 * Holds one building's totals for dirt dug and rolled, cement used and seconds spent, plus three
 * string-keyed tallies. The constructor creates all three dictionaries empty, so entries can be
 * added without null checks.
 */
using System.Collections.Generic;
using UnityEngine;

//Utilizing Public Fields for optimization and to avoid using ES2 Immutables
[System.Serializable]
public class BuildingStats
{
    public float dirtDug;
    public float cementUsed;
    public Dictionary<string, int> productsDelivered;
    public int timeSpent;
    public Dictionary<string, int> moneySpent;
    public float dirtRolled;
    public Dictionary<string, int> tasksIncome;
    public BuildingStats()
    {
        tasksIncome = new Dictionary<string, int>();
        productsDelivered = new Dictionary<string, int>();
        moneySpent = new Dictionary<string, int>();
    }
}

/*
 * Holds the label and value Text of one row in the notification's stats list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatsItem : MonoBehaviour {

    public Text label;
    public Text value;
}

/*
 * Holds the label and value Text of one row in the notification's profit list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProfitItem : MonoBehaviour {

    public Text label;
    public Text value;
}

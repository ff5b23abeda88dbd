/*
 * Fills one spec row with the spec name followed by a colon, and the spec value unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpecsItem : MonoBehaviour
{
    [Header("Data")]
    public VehicleObject.SpecsData specs;

    [Header("Fields")]
    public Text specName;
    public Text specValue;

    public void Build()
    {
        specName.text = specs.specName + ":";
        specValue.text = specs.specValue;
    }


}

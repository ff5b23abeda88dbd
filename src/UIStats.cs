/*
 * Panel whose Build does nothing, so opening it fills no data.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStats : UIPanel {

    public override void Build()
    {

    }
}

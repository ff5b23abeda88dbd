/*
 * A UIPanel whose Build does nothing, so it fills in no dynamic content.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinsStore : UIPanel 
{

    public override void Build()
    {
        
    }
}

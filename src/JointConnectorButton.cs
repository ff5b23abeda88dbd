/*
 * Each frame, shows the on image or the off image depending on whether the current vehicle's joint
 * connector holds a draggable product.
 */
using UnityEngine;
using UnityEngine.UI;

public class JointConnectorButton : MonoBehaviour
{
    // connecting art/image components for on/off states
    public Image imageOn;
    public Image imageOff; 

    // joint class instance
    private JointConnector connector;

    private void OnEnable( )
    {
        // The connector is looked up only while still unset; if the vehicle has none, Update
        // leaves both images as they are until a later enable finds one.
        if ( connector == null )
        {
            connector = GameController.getInstance().currentVehicle.GetComponentInChildren<JointConnector>();
        }
    }

    
    private void Update( )
    {
        if ( connector )
        {
            bool isActive = connector.curDragableProduct != null;

            imageOn.enabled  = isActive;
            imageOff.enabled = !isActive;
        }
    }
}

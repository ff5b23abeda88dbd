/*
 * Shows the container of the selected steering-mode item and hides the containers of the other
 * items, with optional active and inactive indicator objects. A selection comes either from an
 * item's button click or from an EventsManager.OnChangeSteeringType event whose vehicle equals
 * this switch's vehicle and whose mode equals an item's name. Button listeners and the event
 * handler are attached in OnEnable, and the handler is removed in OnDisable. On enable, the first
 * item is selected only if nothing has been selected yet. With no configured items, the object
 * deactivates itself in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MachineSteeringSwitch : MonoBehaviour 
{
    [System.Serializable]
    public class MachineSteeringSwitchItem
    {
        public Button        button;
        public GameObject    container;
        public GameObject    activeState;
        public GameObject    inactiveState;
        public string        name;
    }

    public List<MachineSteeringSwitchItem> items = new List<MachineSteeringSwitchItem>();

    /// <summary>
    /// Checked only in OnEnable, so the first item is selected automatically on the first enable
    /// alone; later enables keep the previous selection's visuals.
    /// </summary>
    private MachineSteeringSwitchItem lastSelected;

    /// <summary>
    /// When true, selecting an item that has a button hides every item button, and selecting one
    /// without a button shows them all again.
    /// </summary>
    public bool hiddenStates;

    /// <summary>
    /// Compared with the event's vehicle argument, so steering changes for other vehicles are
    /// ignored.
    /// </summary>
    public string vehicle;
    
    // checking for configured vehicle items
    void Awake()  { if ( items.Count == 0 )  { gameObject.SetActive( false ); } }


    private void OnEnable()
    {
        foreach ( var item in  items )
        {
            AddButtonListener( item );
        }

        // default behaviour : select first item
        if ( items.Count > 0 && lastSelected == null)
        {
            SelectItem( items[ 0 ] );
        }

        // Subscribing here and unsubscribing in OnDisable means that a disabled switch ignores
        // events and that re-enabling does not stack duplicate handlers.
        EventsManager.OnChangeSteeringType += ChangeType;
    }

    private void OnDisable()
    {
        EventsManager.OnChangeSteeringType -= ChangeType;
    }

    // switch steering type, fired by steering type change event
    private void ChangeType( string vehicle, string mode )
    {
        if ( this.vehicle == vehicle )
        {
            // The loop does not stop at a match, so if several items share the mode name, each is
            // selected in turn and the last one stays selected.
            for ( int i = 0; i < items.Count; i++ )
            {
                if ( items[ i ].name == mode )
                {
                    SelectItem( items[ i ] );
                }
            }
        }
    }

    private void AddButtonListener( MachineSteeringSwitchItem item )
    {
        if ( item.button != null )
        {
            // OnEnable calls this on every enable, so clearing first keeps a single SelectItem
            // listener per button instead of adding another one each time.
            item.button.onClick.RemoveAllListeners();
            item.button.onClick.AddListener( 
                () =>
                    {
                        SelectItem( item ); 
                    } 
                );
        }
    }

    // enable/disable UI etc
    private void SelectItem(MachineSteeringSwitchItem currentItem)
    {
        // Every item, including the current one, is first reset to the deselected look; the
        // current item is re-activated after the loop, and each item's container must be assigned.
        foreach ( var item in  items)
        {
            // hide unselected buttons 
            if ( hiddenStates )
            {
                if ( currentItem.button != null )
                {
                    if ( item.button != null )
                    {
                        item.button.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if ( item.button != null )
                    {
                        item.button.gameObject.SetActive(true);
                    }
                }
            }

            // deactivate unselected containers
            item.container.SetActive(false);

            // An item's indicators are swapped only when both that item and the current item have
            // an activeState, and inactiveState must be assigned wherever activeState is.
            if ( item.activeState != null && currentItem.activeState != null )
            {
                item.activeState.SetActive( false );
                item.inactiveState.SetActive( true );
            }

            // trigger tutorial related with vehicle steering mode change
            TutorialManager.GetInstance().TriggerTutorial( 14, true, false );

        }

        // activate selected
        currentItem.container.SetActive( true );

        // Items without an activeState show selection only through their container.
        if ( currentItem.activeState != null )
        {
            currentItem.activeState.SetActive( true );
            currentItem.inactiveState.SetActive( false );
        }

        // remember last selection
        lastSelected = currentItem;
    }
}

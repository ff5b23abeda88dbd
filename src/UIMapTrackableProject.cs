/*
 * List entry for a map plot that shows the plot's project or parcel status and a tracking toggle.
 * Build reads ownership from the current profile and picks the label and icon. SelectProject marks
 * the entry and its plot as selected and asks the enclosing UIMapOld to track the plot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMapTrackableProject : UIMapItem
{
    [Header("Data")]
    public UIMapPlot plot;
    [Header("Fields")]
    public Image trackingIcon;
    public GameObject trackingIconOn;
    public GameObject trackingIconOff;
    private bool _isSelected = false;
    public bool isSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            // Swaps the on and off tracking icons before storing the flag.
            trackingIconOn.SetActive(value);
            trackingIconOff.SetActive(!value);
            _isSelected = value;

        }
    }
    public void Build()
    {
        transform.localScale = Vector3.one;
        bool owned = false;

        if(plot.area == null) {
            return;
        }



        // When several profile entries match, the last one decides owned.
        foreach (PlotData data in GameController.getInstance().currentProfile.plots)
        {
            if (data.plotObject == plot.area.plotObj)
            {
                owned = data.owned;
            }
        }

        // Owned plots with a project show the project's name and small icon; unowned ones show the
        // free-parcel label and lot icon even when a project exists.
        if (plot != null && plot.area != null && plot.area is Plot && (plot.area as Plot).project != null)
        {
            itemName.text = (plot.area as Plot).project.projectName;

            if (owned)
            {
                itemIcon.sprite = Resources.Load<Sprite>("BuildingProjectIcons/" + (plot.area as Plot).project.smallIcon);

            }
            else
            {
                itemName.text = "Free parcel";
                itemIcon.sprite = Resources.Load<Sprite>("Icons/Lot_icon");
            }

            isSelected = false;
        }
        else
        {
            if (owned)
            {
                itemName.text = "Your parcel";

            }
            else
            {
                itemName.text = "Free parcel";

            }
            itemIcon.sprite = Resources.Load<Sprite>("Icons/Lot_icon");
        }

    }

    public void SelectProject()
    {
        // Only ever selects: an already selected entry ignores the call, and nothing happens
        // without a UIMapOld ancestor.
        var parent = GetComponentInParent<UIMapOld>();
        if (parent != null)
        {
            if (!isSelected)
            {
                isSelected = !isSelected;
                plot.isSelected = isSelected;
                parent.SelectProject(plot.area as Plot, isSelected);
            }
        }
    }

}

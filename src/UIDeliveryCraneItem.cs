/*
 * One selectable row of the crane delivery list. A null plot marks the warehouse row, which keeps
 * the prefab's texts and costs nothing. Every toggle change, on or off, is reported to
 * uiDelCrane.Toggled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDeliveryCraneItem : MonoBehaviour
{
    [Header("Data")]
    public OnMapArea plot;

    [Header("Fields")]
    public Image placeIcon;
    public Text placeName;
    public Text placeDescription;
    public Toggle toggleButton;
    public UIDeliveryCrane uiDelCrane;
    public Image selectedImage;

    private void Awake()
    {
        toggleButton.onValueChanged.RemoveAllListeners();
        toggleButton.onValueChanged.AddListener(Toggle);
    }

    public void Build()
    {
        if (plot != null)
        {
            placeIcon.sprite = SpritesAtlas.GetInstance().GetSprite(plot.project.iconAtlasName, plot.project.iconName);
            placeName.text = plot.building.project.missionName;
            placeDescription.text = plot.building.project.shortDescription;
        }

        // uiDelCrane must be assigned before Build, because the toggle group comes from it.
        toggleButton.group = uiDelCrane.toggleGroup;
    }

    public void Toggle(bool newValue)
    {
        uiDelCrane.Toggled(this);
    }

    public int GetPrice()
    {
        if (plot != null && plot.building != null)
            return plot.building.hasCraneBeenDelivered ? 0 : GameController.getInstance().environmentConfiguration.craneDeliveryPrice;

        return 0;
    }
}

/*
 * List item for one building project that highlights itself when selected. A click broadcasts its
 * project on the LotProjectsSelectItem event. Each enabled item receives that event and calls
 * SetStatus(true) only when the project is its own, so the matching item shows pressed and the
 * rest show normal. The LotProjectSelected event reloads the icon from the sprite atlas.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UILotProjectLeftItem : UILeftItem, IPointerClickHandler
{
    [Header("Data")]
    public BuildingProject buildingProject;

    [Header("Fields")]
    public Image projectIcon;
    public GameObject lockIcon;

    private MgEventVoid instance;

    private MgEventBuildingProject lotProjectSelectItemInstance;

    private void OnEnable()
    {
        instance = MgEvents<MgEventVoid>.instance["LotProjectSelected"];
        instance += LotProjectSelected;

        lotProjectSelectItemInstance = MgEvents<MgEventBuildingProject>.instance["LotProjectsSelectItem"];
        lotProjectSelectItemInstance += ItemSelected;
    }

    private void OnDisable()
    {
        // Handlers are removed only while the cached event instance still tests true.
        if(instance)
            instance -= LotProjectSelected;

        if(lotProjectSelectItemInstance)
            lotProjectSelectItemInstance -= ItemSelected;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        MgEvents<MgEventBuildingProject>.instance["LotProjectsSelectItem"].Run(buildingProject);
    }

    public void Build()
    {
        projectIcon.sprite = SpritesAtlas.GetInstance().GetSprite(buildingProject.iconAtlasName, buildingProject.iconName);
    }

    private void LotProjectSelected()
    {
        Build();
    }

    private void ItemSelected(BuildingProject selectedProject)
    {
        if(buildingProject == selectedProject)
            SetStatus(true);
        else
            SetStatus(false);
    }
}

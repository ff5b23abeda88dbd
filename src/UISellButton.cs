/*
 * Sell button that shows its tooltip on hover only when showTooltip is set. Build caches the
 * Animator and Button and hides the tooltip, so the tooltip starts hidden only after Build has
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISellButton : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
    [Header("Data")]
    public string tooltipText;
    
    [Header("Fields")]
    public GameObject tooltip;
    public Text tooltipTextField;
    public GameObject activeContainer;
    public GameObject inactiveContainer;
    public Text price;
    
    public bool showTooltip = false;
    
    private Animator animator;
    private Button button;
    
    public void Build()
    {
        animator = GetComponent<Animator>();
        button = GetComponent<Button>();
        
        tooltip.SetActive(false);
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Both hover handlers do nothing unless showTooltip is set. A tooltip that is already
        // visible stays visible if the flag is cleared.
        if(showTooltip)
            tooltip.SetActive(true);
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        if(showTooltip)
            tooltip.SetActive(false);
    }
}

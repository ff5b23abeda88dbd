/*
 * Mirrors a tab's Toggle into its animator's IsActive bool and shows or hides its panel. Awake
 * applies the initial Toggle state. Either ValueChanged overload brings all three back in line.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAvailableProjectsTab : MonoBehaviour
{
    public enum AvailableProjectsTabType
    {
        TECHNOLOGY,
        STAGE,
        PRODUCT
    }
    
    public AvailableProjectsTabType type;
    private Toggle toggle;
    public Animator animator;
    public GameObject panel;
    
    /// <summary>
    /// The getter and the setter cache the Toggle on first use.
    /// </summary>
    public bool isActive { 
        get { 
            if(toggle == null)
            {
                toggle = GetComponent<Toggle>();

            }
            return toggle.isOn; 
        } 
        set { 
            if(toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }
            toggle.isOn = value;
            animator.SetBool("IsActive", value);
        } 
    }
    
    void Awake()
    {
        ValueChanged();
    }

    /// <summary>
    /// This overload reads the Toggle's current isOn, so it fits a callback after the Toggle itself
    /// has changed.
    /// </summary>
    public void ValueChanged()
    {
        animator.SetBool("IsActive", isActive);

        if(isActive)
        {
            panel.SetActive(true);
            isActive = true;
        }
        else
        {
            panel.SetActive(false);
            isActive = false;
        }
    }
    /// <summary>
    /// This overload drives the tab from outside: it sets the Toggle first, then the animator and
    /// the panel.
    /// </summary>
    public void ValueChanged(bool b)
    {
        isActive = b;
        animator.SetBool("IsActive", b);
        panel.SetActive(b);
    }
}

/*
 * Holds the price and label fields of a buy button. Build only caches the Animator and Button
 * found on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuyButton : MonoBehaviour {

    [Header("Fields")]
    public Text price;
    public UIText label;

    private Animator animator;
    private Button button;

    public void Build()
    {
        animator = GetComponent<Animator>();
        button = GetComponent<Button>();
    }
}

/*
 * Sets how many units of a product go to one map place. Every change to amount is matched by the
 * opposite change to the shared warehouse row's availableAmount, so the two totals stay balanced.
 * Holding an arrow calls Increment or Decrement, and Update then steps amount by one every quarter
 * second until ArrowUp stops it. Typed text goes through ValueChanged instead. Build reads plot
 * and maxValue, so those must be set before it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDeliveryPlaceItem : MonoBehaviour{
    [Header("Data")]
    public OnMapArea plot;
    /// <summary>
    /// Upper bound for amount, shown as "/ max" by Build and enforced by both Update and
    /// ValidateAmount.
    /// </summary>
    public int maxValue;
    public int amount;
    public UIDeliveryPlaceWarehouse deliveryPlaceWarehouse;
    public UIDeliveryPlaceMap deliveryPlaceMap;

    [Header("Fields")]
    public Image placeIcon;
    public Text placeName;
    public Text placeDescription;
    public InputField amountInput;
    public Text maxAmount;

    /// <summary>
    /// speed is the step per tick (+1 or -1, 0 when idle), isActive marks a held arrow, and lastInc
    /// is the time of the last step.
    /// </summary>
    int speed;
    bool isActive;
    float lastInc;

    public void Build(){
        placeIcon.sprite = SpritesAtlas.GetInstance().GetSprite(plot.project.iconAtlasName, plot.project.iconName);
        placeName.text = plot.building.project.missionName;
        placeDescription.text = plot.building.project.shortDescription;
        maxAmount.text = "/ " + maxValue.ToString();
    }

    public void Increment(){
        // A press while a repeat is already running is ignored, so it does not change direction.
        // Setting lastInc to 0 lets the first Update step at once, since Time.time is already past
        // 0.25.
        if(!isActive){
            isActive = true;
            speed = 1;
            lastInc = 0;
        }
    }

    public void Decrement(){
        if(!isActive){
            isActive = true;
            speed = -1;
            lastInc = 0;
        }
    }

    /// <summary>
    /// Called on release and stops the repeat in either direction.
    /// </summary>
    public void ArrowUp(){
        isActive = false;
        speed = 0;
    }

    void Update(){
        // Steps at most once per 0.25 s, so holding for one second gives about four steps.
        if(isActive && Time.time > lastInc + 0.25f){
            // An increase needs a free warehouse unit and room below maxValue, and a decrease
            // needs amount above zero. If neither holds, the field is still rewritten and the
            // timer restarted.
            if((speed > 0 && deliveryPlaceWarehouse.availableAmount >= speed && amount + speed <= maxValue) || (speed < 0 && speed * -1 > 0 && amount > 0)){
                amount += speed;
                // Subtracting speed takes a unit from the warehouse on an increase and gives one
                // back when speed is -1.
                deliveryPlaceWarehouse.availableAmount -= speed;
                deliveryPlaceWarehouse.amountInput.text = deliveryPlaceWarehouse.availableAmount.ToString();
            }
            amountInput.text = amount.ToString();
            lastInc = Time.time;
        }
    }

    /// <summary>
    /// Text that doesn't parse keeps the previous amount. The result is always clamped to the range
    /// 0..maxValue and to the warehouse's free units; the change moves units from or to the warehouse.
    /// </summary>
    public void ValueChanged(){
        int oldAmount = amount;
        int tempAmount = 0;
        if(int.TryParse(amountInput.text, out tempAmount)){
            // With amount 3 and 5 free units, typing 20 gives 8.
            amount = Mathf.Min(tempAmount, oldAmount + deliveryPlaceWarehouse.availableAmount);
        }
        // Then the 0..maxValue clamp applies, so with maxValue 6 the 8 becomes 6.
        ValidateAmount();
        // Only the net change moves, so going from 3 to 6 takes 3 units from the warehouse.
        deliveryPlaceWarehouse.availableAmount -= amount - oldAmount;
        deliveryPlaceWarehouse.amountInput.text = deliveryPlaceWarehouse.availableAmount.ToString();
    }

    void ValidateAmount () {
        if(amount < 0){
            amount = 0;
        }

        if(amount > maxValue){
            amount = maxValue;
        }

        // Writes the field even when nothing was clamped, so it always shows the normalized
        // number.
        amountInput.text = amount.ToString();
    }
}

/*
 * Holds the units of productAmount that no delivery place has taken yet. Item rows change
 * availableAmount directly when they step or take typed values, while this row can pull units back
 * from them. Holding the up arrow takes one unit per quarter second from the places in round-robin
 * order. Typed text is discarded and the value is recomputed from the places' amounts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class UIDeliveryPlaceWarehouse : MonoBehaviour{
    [Header("Data")]
    public int availableAmount;
    public int productAmount;
    public Sprite warehouseIcon;
    public List<UIDeliveryPlaceItem> deliveryPlaces;
    public UIDeliveryPlaceMap deliveryPlaceMap;

    [Header("Fields")]
    public Image placeIcon;
    public Text placeName;
    public Text placeDescription;
    public InputField amountInput;
    
    /// <summary>
    /// Index in deliveryPlaces where the next pull starts. It is kept between ticks so successive
    /// pulls spread across the places.
    /// </summary>
    int lastDeliveryPlaceId;

    int speed;
    bool isActive;
    float lastInc;

    public void Build(){
        placeIcon.sprite = warehouseIcon;
        placeName.text = "仓库";
        amountInput.text = availableAmount.ToString();
    }

    public void Increment(){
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

    public void ArrowUp(){
        isActive = false;
        speed = 0;
    }

    void Update(){
        if(isActive && Time.time > lastInc + 0.25f){
            // Only a positive step is handled, and only while some units are still held by the
            // places.
            if(speed > 0 && availableAmount < productAmount){
                // Tries each place at most once per tick. With places holding 0, 2 and 1 and the
                // index at 0, the first tick pulls from place 1 and leaves the index at 2. With no
                // places the loop does not run.
                for(int tries = 0; tries < deliveryPlaces.Count; tries++){
                    if(deliveryPlaces[lastDeliveryPlaceId].amount > 0){
                        deliveryPlaces[lastDeliveryPlaceId].amount--;
                        // Updates the place's own field so its row shows the new count.
                        deliveryPlaces[lastDeliveryPlaceId].amountInput.text = deliveryPlaces[lastDeliveryPlaceId].amount.ToString();
                        availableAmount++;
                        lastDeliveryPlaceId++;
                        if(lastDeliveryPlaceId>=deliveryPlaces.Count){
                            lastDeliveryPlaceId = 0;
                        }
                        break;
                    }else{
                        lastDeliveryPlaceId++;
                        if(lastDeliveryPlaceId>=deliveryPlaces.Count){
                            lastDeliveryPlaceId=0;
                        }
                    }
                }
            }
            amountInput.text = availableAmount.ToString();
            lastInc = Time.time;
        }
    }

    /// <summary>
    /// The warehouse keeps what the sites do not take: productAmount minus their shares, whatever
    /// was typed; a site's share is changed on its own row.
    /// </summary>
    public void ValueChanged(){
        ValidateAmount();
    }

    void ValidateAmount () {
        // With productAmount 10 and places holding 3 and 4, this gives 3. A total above
        // productAmount is clamped to 0.
        availableAmount = productAmount;
        foreach(var deliveryPlace in deliveryPlaces){
            availableAmount -= deliveryPlace.amount;
        }
        if(availableAmount < 0){
            availableAmount = 0;
        }

        amountInput.text = availableAmount.ToString();
    }
}

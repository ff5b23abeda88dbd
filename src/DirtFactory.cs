/*
 * Takes delivered dirt, announces it through the "DirtDelivered" event, and pays the player coins
 * for it, carrying fractions over between deliveries. A load counts as accepted, and is returned
 * in full, only when the event system and "DirtDelivered" both exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class DirtFactory : MonoBehaviour, IResourceContainer
{
    public List<Product> product;
    private float leftovers = 0;
    public float exchangeRate = 1;
    public float received;

    public float ReceiveLoad(float load)
    {
        if (MgEventSystem.instance != null && MgEvents<MgEventFloat>.instance["DirtDelivered"] != null)
        {
            MgEvents<MgEventFloat>.instance["DirtDelivered"].Run(load);
            RewardPlayer(load);
            return load;
        }
        return 0;
    }

    public float ReceiveLoad(float load, Product prod, int building = -1)
    {
        if (product.Contains(prod) && MgEventSystem.instance != null)
        {
            // For a known building, the per-building event runs even if the load is then refused
            // because "DirtDelivered" is missing.
            if(building != -1 && MgEvents<MgEventIntFloat>.instance["DirtDeliveredFrom"] != null)
            {
                MgEvents<MgEventIntFloat>.instance["DirtDeliveredFrom"].Run(building, load);
            }

            if (MgEvents<MgEventFloat>.instance["DirtDelivered"] != null)
            {
                MgEvents<MgEventFloat>.instance["DirtDelivered"].Run(load);
                RewardPlayer(load);
                return load;
            }
        }
        return 0;
    }
    public void RewardPlayer(float deliveredDirt)
    {
        received += deliveredDirt;
        int coinsToAdd = 0;

        // Fractions carry over. For example, rate 1.5 with 3 units gives 4.5, which pays 4 and
        // keeps 0.5; one more unit then gives 2.0 and pays 2.
        float s = deliveredDirt * exchangeRate + leftovers;

        coinsToAdd = Mathf.FloorToInt(s);

        leftovers = s - coinsToAdd;

        MGPaymentSystem.GetInstance().AddCoins(coinsToAdd, ref GameController.getInstance().currentProfile.profileData.coins);
    }
}

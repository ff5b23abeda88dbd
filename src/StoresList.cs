/*
 * Asset type holding the list of all ProductsStore entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoresList : ScriptableObject {

    public List<ProductsStore> allStores;
}

/*
 * Serializable data for one purchasable product; GemProductManager fills price and isAvailable
 * from the store inventory and leaves products with a non-empty offerDescription out of its query.
 */
using System;
using UnityEngine;

//-----------------------------------------------------------------
// GemProduct
//-----------------------------------------------------------------
[Serializable]
public class GemProduct
{
    public string     price;
    public string     ID;
    public string     Title;
    public string     Description;
    public int        amount;
    public bool       isAvailable = true;
    public bool       isShowInStore = true;
    public Texture    texture;
    public string     offerDescription;
    public string     offerUrl;
}

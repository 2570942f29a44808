/*
 * Serializable shop item with a category, name, texts, upgrade cost tables and an amount;
 * CompareTo orders items by category, then name, then amount, so sorting groups items by category.
 */
using System;
using UnityEngine;

//---------------------------------------------------------------------------
//---------------------------------------------------------------------------
[Serializable]
public class Item : System.IComparable
{
    /// <summary>
    /// kNone is -1 so the real categories start at 0 and line up by index with kItemCategoryNames.
    /// </summary>
    public enum Category
    {
        kNone = -1,
        kCharacter,
        kSingleUse,
        kUpgrade,
    }
    public static string[] kItemCategoryNames = { "Characters", "Single Use", "Upgrade" };

    public Category         category;
    public int[]            upgradeCosts;
    public int[]            upgradeCostsCash;
    public string           name;
    public string           description;
    public string           descLine0;
    public string           descLine1;
    public Texture          texture;

    public int amount = 1;
    public bool isShowInShop = true;

    //---------------------------------------------------------------------------
    //---------------------------------------------------------------------------
    public int CompareTo(object obj)
    {
        // Null sorts before any item; an argument that is not an Item throws ArgumentException.
        if (obj == null) return 1;

        Item otherItem = obj as Item;
        if (otherItem != null)
        {
            if (otherItem.category > category) return -1;
            else if (otherItem.category < category) return 1;
            else
            {
                // Names use string.CompareTo, which is culture-sensitive; equal names fall through
                // to ascending amount, and equal amounts return 0.
                int retCmp = name.CompareTo(otherItem.name);
                if (retCmp == 0)
                {
                    if (otherItem.amount > amount)
                    {
                        return -1;
                    }
                    else if (otherItem.amount < amount)
                    {
                        return 1;
                    }
                }
                else
                {
                    return retCmp;
                }

                return 0;
            }
        }
        else
            throw new System.ArgumentException("Object is not a Item");
    }
}

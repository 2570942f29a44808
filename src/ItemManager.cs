/*
 * Scene-persistent singleton that holds the configured items and looks them up by category and
 * name.
 */
using UnityEngine;


//----------------------------------------------------------------------------
// ItemManager
//----------------------------------------------------------------------------
public class ItemManager : MonoBehaviour
{
    public static ItemManager sInstance;
    
    public Item[] items;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        sInstance = this;
    }

    /// <summary>
    /// Linear search returning the first item matching both name and category, or null when none
    /// does.
    /// </summary>
    public Item GetItem(Item.Category cat, string name)
    {
        foreach (Item item in items)
        {
            if (item.name == name && item.category == cat)
                return item;
        }

        return null;
    }
}

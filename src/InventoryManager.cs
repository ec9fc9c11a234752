/*
 * Keeps the local inventory as parallel lists of item kinds and world-item indexes, capped at
 * InventorySize. Each accepted item refreshes the text and sends the full index list to
 * Player.UpdateInventory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class InventoryManager : MonoBehaviour
{
    public int InventorySize = 6;
    public Text InventoryText;
    private List<long> inventoryIndex = new List<long>();
    private List<int> inventory = new List<int>();

    public bool AddItem(int kind, int index)
    {
        // A full inventory, 6 items by default, returns false before anything changes.
        if (inventory.Count >= InventorySize)
        {
            return false;
        }
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null)
        {
            return false;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        inventoryIndex.Add(index);
        inventory.Add(kind);
        ShowInventory();
        player.UpdateInventory(inventoryIndex);
        return true;
    }

    public void PopulateInventory(List<long> inventoryIndex, List<int> inventory)
    {
        this.inventoryIndex = new List<long>(inventoryIndex);
        this.inventory = new List<int>(inventory);
        ShowInventory();
    }

    private void ShowInventory()
    {
        // Kinds 1 and 7 at the default size show "Items 2/6: 1, 7".
        InventoryText.text = "Items " + inventory.Count + "/" + InventorySize + ": " + string.Join(", ", inventory);
    }
}

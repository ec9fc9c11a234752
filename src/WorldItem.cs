/*
 * Makes a pickup object that the player can collect by pressing C while inside its trigger. On
 * start it finds the InventoryManager among the tagged HUD's children. Kind 7 is handed to the
 * local player as a password. Any other kind goes to the inventory and is removed only if the
 * inventory accepts it. A collected object is destroyed 0.8 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;

public class WorldItem : MonoBehaviour
{
    private InventoryManager inventory;
    public string ItemLabel;
    public int ItemKind;

    public int ItemIndex;
    public bool isWorldItem;

    /// <summary>
    /// Set and cleared by the trigger callbacks for colliders tagged "Player".
    /// </summary>
    bool inTrigger;
    public Player player;
    public gameProtobuf.WorldItem gameItem;
    // Start is called before the first frame update

    void Start()
    {
        GetInventory();
    }

    // Update is called once per frame
    void Update()
    {
        if (inTrigger && Input.GetKeyDown(KeyCode.C)) {

            // Kind 7 does not need the inventory, so it still works when no HUD was found.
            if(ItemKind == 7) {
                SetPasswordItem();
                StartCoroutine(ItemPickupDelay());
            } else if (inventory != null) {
                bool pickupOk = inventory.AddItem(ItemKind, ItemIndex);
                if (pickupOk) StartCoroutine(ItemPickupDelay());
            }
            // This is cleared even when the pickup fails, so the player must leave and re-enter
            // the trigger before trying again.
            inTrigger = false;
        }
    }

    private void SetPasswordItem() {
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        if(player != null) {
            player.AddPassword(ItemIndex);
        }
    }

    private void SetContent(gameProtobuf.WorldItem item) {
        gameItem = item;
        ItemKind = (int) gameItem.Type;
        ItemLabel = gameItem.Name;
    }
    /// <summary>
    /// The object stays for 0.8 s after pickup, and then the whole GameObject is destroyed.
    /// </summary>
    IEnumerator ItemPickupDelay() {
        yield return new WaitForSeconds(0.8f);
        Destroy(gameObject);
    }
    void GetInventory() {
        // Find the Hud
        GameObject hudObject = GameObject.FindGameObjectWithTag("GameUI");
        if(hudObject != null) {
            // loop through the childen for the Inventory
            Transform[] objs = hudObject.GetComponentsInChildren<Transform>(true);
            foreach (var item in objs)
            {
                if(item.gameObject.tag == "Inventory") {
                    inventory = item.gameObject.GetComponent<InventoryManager>();
                }
            }
        }
    }
    void OnTriggerEnter(Collider other) {
        if(other.gameObject.CompareTag("Player")) {
            inTrigger = true;
        }
    }
    void OnTriggerExit(Collider other) {
        if(other.gameObject.CompareTag("Player")) {
            inTrigger = false;
        }
    }
}

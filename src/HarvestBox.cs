/*
 * Collects harvested items from the player's selected inventory slot. It keeps a count per item
 * name and a running total, and ClearContents resets both together.
 */
using System.Collections.Generic;
using UnityEngine;

public class HarvestBox : MonoBehaviour
{
    // Коробка не знает конкретных растений заранее: она принимает любой предмет Harvest.
    private readonly Dictionary<string, int> contents = new Dictionary<string, int>();
    private int itemCount;

    public IReadOnlyDictionary<string, int> Contents => contents;

    public void ClearContents()
    {
        contents.Clear();
        itemCount = 0;
    }

    public int ItemCount => itemCount;

    public string GetPrompt()
    {
        PlayerInventory inventory = PlayerInventory.Instance;
        return inventory != null && inventory.SelectedIsHarvest ? "E — положить урожай" : "";
    }

    public void Interact()
    {
        PlayerInventory inventory = PlayerInventory.Instance;
        if (inventory == null || !inventory.SelectedIsHarvest)
        {
            return;
        }

        // The name is read before ConsumeSelected runs, so it still refers to the item being
        // placed.
        string cropName = inventory.SelectedItemName;
        // A missing name leaves currentCount at 0, so the first item of a crop stores 1.
        contents.TryGetValue(cropName, out int currentCount);
        contents[cropName] = currentCount + 1;
        itemCount++;

        inventory.ConsumeSelected();
        GameAudio.PlayEffect(GameAudio.Effect.PutInBox);
        Debug.Log("Урожай в коробке: " + itemCount, this);
    }
}

using UnityEngine;

/// <summary>
/// A pack lying in the world: seeds bought on the computer, or harvest placed in the scene.
/// </summary>
public class SeedPackage : MonoBehaviour
{
    [Tooltip("Название предмета в инвентаре; у семян совпадает с названием в компьютере и на грядке")]
    [SerializeField] private string itemName = "Семена";

    [Tooltip("Иконка предмета в инвентаре")]
    [SerializeField] private Texture2D icon;

    [Tooltip("Включите, если это урожай, а не семена")]
    [SerializeField] private bool isHarvest;

    public string ItemName => itemName;
    public Texture2D Icon => icon;
    public bool IsHarvest => isHarvest;

    /// <summary>
    /// Called by the computer right after the pack is spawned, so one prefab can serve every seed.
    /// </summary>
    public void Setup(string name, Texture2D seedIcon)
    {
        itemName = name;
        icon = seedIcon;
        // A bought pack always holds seeds, even if the prefab was marked as harvest.
        isHarvest = false;
    }
}

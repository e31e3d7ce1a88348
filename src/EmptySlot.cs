/*
 * An unbuilt slot at level -1. SetEnable toggles its collider and its "Slot" child together.
 */
using UnityEngine;

public class EmptySlot : Building
{
    public Slot slot;

    void Awake()
    {
        level = -1;
        buildingType = BUILDING_EMPTY_SLOT;
    }

    public void SetEnable(bool enable)
    {
        GetComponent<BoxCollider>().enabled = enable;
        transform.FindChild("Slot").gameObject.SetActive(enable);
    }
}

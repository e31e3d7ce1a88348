using UnityEngine;

public class EmptySlot : Building
{
    public Slot slot;

    void Awake()
    {
        level = -1;
        buildingType = BUILDING_EMPTY_SLOT;
        if (slot == null)
        {
            slot = GetComponentInChildren<Slot>();
        }
    }

    public void SetEnable(bool enable)
    {
        BoxCollider bc = GetComponent<BoxCollider>();
        if (bc != null)
        {
            bc.enabled = enable;
        }
        Transform mark = transform.FindChild("Slot");
        if (mark != null)
        {
            mark.gameObject.SetActive(enable);
        }
    }
}

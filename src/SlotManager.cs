using UnityEngine;

/// <summary>
/// A scene component that holds one Slot reference, the generator field.
/// </summary>
public class SlotManager : MonoBehaviour
{
    public Slot generator;
}

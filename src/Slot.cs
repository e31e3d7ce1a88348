/*
 * A scene component that carries only a root flag, read back through IsRoot.
 */
using UnityEngine;

public class Slot : MonoBehaviour
{
    public bool root;

    public bool IsRoot()
    {
        return root;
    }
}

using UnityEngine;

public class MobilTurret : Tower
{
    public override void OnMouseUp()
    {
        mouseDown = false;
    }
}

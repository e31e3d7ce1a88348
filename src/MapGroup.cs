using UnityEngine;

/// <summary>
/// One map point on the map select screen. starGroup's children show the map's stars: 0-2 the
/// campaign stars, 3 heroic, 4 iron (an earned star is active). A click opens the battle board.
/// </summary>
public class MapGroup : MonoBehaviour
{
    public MapSelect mapSelect;
    public BattleBoard mapBoard;
    public int index;
    public Transform starGroup;

    private MapData data;

    public void SetData(MapData data)
    {
        this.data = data;
        for (int i = 0; starGroup != null && i < starGroup.childCount; i++)
        {
            bool earned = i < 3 ? i < data.star : (i == 3 ? data.heroic > 0 : data.iron > 0);
            starGroup.GetChild(i).gameObject.SetActive(earned);
        }
    }

    void OnClick()
    {
        MapSelect.level = index;
        mapBoard.mapData = data;
        mapSelect.ShowBattleBoard();
    }
}

/*
 * Sets the name label and icon sprite for one tower or enemy entry in the encyclopedia.
 */
using UnityEngine;

public class InfoGroup : MonoBehaviour {
	public UILabel name;
	public UILabel descrition;
	public UISprite sprite;
	
	private static string[] towerNames = new string[]{"barrack", "ranged", "artillery", "enegy"};
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Type and level are both 1-based. For example, type 3, level 2 uses sprite
	/// "btn_encyc_artillery_2" and building name GetBuildingName(3, 1).
	/// </summary>
	public void SetTower(int type, int level){
		string buildingName = Building.GetBuildingName(type, level-1);
		name.text = GameLocalization.Get(buildingName);
		sprite.spriteName = "btn_encyc_"+towerNames[type-1]+"_"+level;
	}
	
	public void SetEnemy(int id){
		string unitName = UnitConfig.GetUnitNameById(id);
		name.text = GameLocalization.Get(unitName);
		sprite.spriteName = unitName+"_icon";
		
	}
	
}

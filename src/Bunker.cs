using UnityEngine;

public class Bunker : Barrack {
	// Use this for initialization

	public override void Start () {
		// Both names must be set before base.Start, which reads them to load config.
		name = "Bunker";
        unitName = "Guardmen";
		base.Start ();
	}
	
	protected override AllyUnit SpawUnit() {
		GameObject newGO = (GameObject)GameObject.Instantiate(GameManager.GetPrefabs(unitName), transform.position, Quaternion.identity);
		return newGO.GetComponent<AllyUnit>();
	}
		
	// Update is called once per frame
	public override void Update () {
		base.Update ();		
	}
    
}

using UnityEngine;

public class BuildingConfig : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Hard-coded costs: FlakCanon 230, Bunker 70, everything else 20.
	/// </summary>
	public static int GetCost(string name) {
		if (name.Equals("FlakCanon") ) {
			return 230;
		} else if (name.Equals("Bunker")) {
            return 70;
        }else {
			return 20;
		}
	}
	
	public static int GetRespawTime(string name) {
		if (name.Equals("Bunker") ) {
			return 10;
		} else {
			return 20;
		}
	}
}

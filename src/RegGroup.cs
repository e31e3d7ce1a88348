using UnityEngine;
using LitJson;

public class RegGroup : MonoBehaviour {

    public AccountBoard accountBoard;

    public UIInput userNameInput;

    public UIInput passwordInput;

    public UIInput emailInput;

    public UIInput referralInput;

    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnOkBtnClick()
    {
    }


    public void OnCancelBtnClick()
    {
        accountBoard.gameObject.SetActive(false);
    }
}

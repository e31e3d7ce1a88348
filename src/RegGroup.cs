/*
 * Registration panel. OK sends user name, password, email and referral code to MelveLor.Register,
 * with gender Other and empty strings for the other fields, and HTTP receives the result through
 * OnRegister. Cancel hides the account board.
 */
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
        MelveLor.MelveLor.Instance.Register(userNameInput.text, passwordInput.text, emailInput.text, string.Empty, referralInput.text, string.Empty, MelveLor.Gender.Other, string.Empty);
    }


    public void OnCancelBtnClick()
    {
        accountBoard.gameObject.SetActive(false);
    }
}

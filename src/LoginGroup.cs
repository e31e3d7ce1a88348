/*
 * Login panel. OK sends the typed user name and password to MelveLor.Login, and HTTP receives the
 * result through the OnLogin event. Cancel hides the account board.
 */
using UnityEngine;
using LitJson;

public class LoginGroup : MonoBehaviour {

    public AccountBoard accountBoard;

    public UIInput userNameInput;

    public UIInput passwordInput;

    void Start()
    {
    }

    void OnEnable()
    {
        // Clears the password each time the panel is shown; the user name is kept.
        passwordInput.text = string.Empty;
    }

    // Update is called once per frame
    void Update () {
    }

    public void SetUserPass(string userName)
    {
        userNameInput.text = userName;
    }

    public void OnOkBtnClick()
    {
        MelveLor.MelveLor.Instance.Login(userNameInput.text, passwordInput.text);
    }

    public void OnCancelBtnClick()
    {
        accountBoard.gameObject.SetActive(false);
    }

    public void OnFacebookBtnClick()
    {
        Out.Log("login facebook");
    }
}

using UnityEngine;

/// <summary>
/// The account board HTTP opens when a saved session is refused: a login form and a register form.
/// Create it active; Awake publishes instance and Start hides it.
/// </summary>
public class AccountBoard : MonoBehaviour
{
    public static AccountBoard instance;

    public LoginGroup loginGroup;
    public RegGroup regGroup;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        ShowGroup(true);
    }

    void ShowGroup(bool login)
    {
        loginGroup.gameObject.SetActive(login);
        regGroup.gameObject.SetActive(!login);
    }

    /// <summary>Switches between the login and the register form.</summary>
    public void OnSwitchButtonClick()
    {
        ShowGroup(!loginGroup.gameObject.activeSelf);
    }

    public void OnLoginSuccess()
    {
        gameObject.SetActive(false);
        HTTP.instance.GetGameProgress(true);
        LoadingGroup.nextPanelId = 2;
        LoadingGroup.instance.FadeIn();
    }
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Loading overlay that switches panels and scenes. FadeIn shows it (activeSelf is the busy flag),
/// waits half a second of real time, then opens nextPanelId: 1 = title menu, 2 = map select,
/// 8 = the battle through the "loading" scene. Where no menu is wired (the battle scene), 1 and 2
/// load the "menu" scene, whose LoadingGroup opens that panel in Start.
/// </summary>
public class LoadingGroup : MonoBehaviour
{
    public static LoadingGroup instance;
    public static int nextPanelId;

    public GameObject menu;
    public GameObject mapSelect;

    private bool busy;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (busy)
        {
            return;
        }
        if (menu != null)
        {
            ShowPanel();
        }
        gameObject.SetActive(false);
    }

    public void FadeIn()
    {
        if (busy)
        {
            return;
        }
        busy = true;
        gameObject.SetActive(true);
        StartCoroutine(Switch());
    }

    IEnumerator Switch()
    {
        float end = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
        Time.timeScale = 1f;
        if (nextPanelId == 8)
        {
            Application.LoadLevel("loading");
        }
        else if (menu == null)
        {
            Application.LoadLevel("menu");
        }
        else
        {
            ShowPanel();
            busy = false;
            gameObject.SetActive(false);
        }
    }

    void ShowPanel()
    {
        if (nextPanelId != 1 && nextPanelId != 2)
        {
            return;
        }
        mapSelect.SetActive(nextPanelId == 2);
        menu.SetActive(nextPanelId == 1);
        Menu title = menu.GetComponent<Menu>();
        if (nextPanelId == 1 && title != null && title.startButton != null)
        {
            title.startButton.SetActive(true);
        }
    }
}

/*
 * Runs the title screen: a released tap is raycast from this object's camera, a hit on the object
 * named Play loads scene 1, and a hit on Store loads scene 2 only with at least 1,500 saved
 * credits. With fewer credits, a notice shows for 3.5 seconds instead.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MainMenu : MonoBehaviour
{
    public int _h;

    public int _w;

    public GUIStyle backStyle = new GUIStyle();

    public GUIStyle textStyle = new GUIStyle();

    public GUIStyle textStyle2 = new GUIStyle();

    public GUIStyle textStyle3 = new GUIStyle();

    public GUIStyle picStyle = new GUIStyle();

    public Texture backImage;

    public Texture trophy1Image;

    public Texture trophy2Image;

    public Texture trophy3Image;

    public Texture qMark;

    public int trophy1;

    public int trophy2;

    public int trophy3;

    private bool moreMoney;

    /// <summary>
    /// While this is true, every tap is ignored; nothing in this class sets it.
    /// </summary>
    public bool store;

    private int credits;

    public virtual void Start()
    {
        // The balance is read only here, so the 1,500 check and the notice use the value saved
        // when the menu opened.
        if (PlayerPrefs.HasKey("TotalMoney"))
        {
            credits = PlayerPrefs.GetInt("TotalMoney");
        }
        else
        {
            PlayerPrefs.SetInt("TotalMoney", 500);
            credits = 500;
        }
        _h = Screen.height;
        _w = Screen.width;
    }

    public virtual void Update()
    {
        TouchThem();
    }

    public virtual void OnGUI()
    {
        if (moreMoney)
        {
            // The full-screen box covers the menu while the NeedMoney notice is up.
            GUI.Box(new Rect(0, 0, _w, _h), string.Empty);
            GUILayout.BeginArea(new Rect(_w / 2 - _w / 3, _h / 2 - _h / 3, _w / 1.5f, _h / 1.5f));
            GUI.Label(new Rect(5, 5, _w / 1.5f - 5, _w / 1.5f - 5), "You can't afford that yet. It costs 1,500 credits\n you only have " + credits + ",\nGo play and earn some more", textStyle2);
            GUILayout.EndArea();
        }
    }

    public virtual void TouchThem()
    {
        RaycastHit hit;
        if (Input.GetMouseButtonUp(0) && !store && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, 20))
        {
            if (hit.transform.name == "Play")
            {
                Application.LoadLevel(1);
            }
            if (hit.transform.name == "Store")
            {
                if (credits >= 1500)
                {
                    Application.LoadLevel(2);
                }
                else
                {
                    StartCoroutine(NeedMoney());
                }
            }
        }
    }

    public virtual IEnumerator NeedMoney()
    {
        // The flag stays raised for 3.5 seconds; a second tap in that time starts another
        // coroutine that clears it on its own timer.
        moreMoney = true;
        yield return new WaitForSeconds(3.5f);
        moreMoney = false;
    }
}

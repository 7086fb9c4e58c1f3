/*
 * Runs a three-reel slot machine: TouchThem turns taps on tagged objects into spins or bet
 * changes, Spin charges the bet and sends each reel a symbol from 0 to 5 through StartSpin, and
 * the reels report back through DelayTime. After the third report, Odds pays out through
 * FindWinnings when all three symbols match, or otherwise counts a loss. The sinceWin counter
 * links Spin and Odds and makes matches likelier the longer a losing run lasts. The balance is
 * saved under the TotalMoney preference and shown by sending MyText to the Credits object.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class MainLogic : MonoBehaviour
{
    public int _h;

    public int _w;

    public GUIStyle textStyle = new GUIStyle();

    public GUIStyle textStyle2 = new GUIStyle();

    public GUIStyle picStyle = new GUIStyle();

    private GameObject spinOne;

    private GameObject spinTwo;

    private GameObject spinThree;

    private GameObject creditsObj;

    private GameObject winObj;

    private GameObject betObj;

    private GameObject manage;

    private int firstRandom;

    private int secondRandom;

    private int thirdRandom;

    /// <summary>
    /// Counts finished spins since the last win; it picks the symbol pool in Spin and TestWin, and
    /// a win in Odds resets it to 0.
    /// </summary>
    private int sinceWin;

    private int forSureWinNumber;

    private int winnings;

    private int bet = 5;

    /// <summary>
    /// Counts reel stop reports within the current spin; DelayTime acts on the third report and
    /// then resets this to 0.
    /// </summary>
    private int delayDone;

    private int playersMoney;

    /// <summary>
    /// Counts completed spins for ad timing in Odds: the fifth spin sends LoadAd, and the eighth
    /// sends ShowAd and starts the count over.
    /// </summary>
    private int adCount;

    /// <summary>
    /// True while taps are accepted and the top buttons are drawn; it is cleared when a spin starts
    /// and set again in DelayTime.
    /// </summary>
    private bool doneSpinning = true;

    private bool showPayout;

    private bool lowerBet;

    private bool lostMoney;

    private string moneyGUI;

    private string winGUI;

    private string betGUI;

    /// <summary>
    /// Weighted pool for the first three spins after a win. Spin draws only indices 6 through 17,
    /// so symbols 0 and 1 never come up; of those 12 slots, symbol 2 has one, 3 has four, 4 has
    /// three and 5 has four.
    /// </summary>
    private UnityScript.Lang.Array mixedHat = new UnityScript.Lang.Array(new object[18]
    {
        0,
        0,
        1,
        1,
        2,
        2,
        2,
        3,
        3,
        3,
        3,
        4,
        4,
        4,
        5,
        5,
        5,
        5
    });

    /// <summary>
    /// Pool used from the fourth losing spin on; draws take indices 0 through 8, which gives
    /// symbols 0, 3 and 4 two chances in nine and the others one.
    /// </summary>
    private UnityScript.Lang.Array mixedHatEasy = new UnityScript.Lang.Array(new object[10]
    {
        0,
        0,
        1,
        2,
        3,
        3,
        4,
        4,
        5,
        5
    });

    public Texture payoutImage;

    public Camera cam;

    public AudioClip spinSound;

    public AudioClip winSound;

    public virtual void Start()
    {
        _h = Screen.height;
        _w = Screen.width;
        if (PlayerPrefs.HasKey("TotalMoney"))
        {
            playersMoney = PlayerPrefs.GetInt("TotalMoney");
        }
        else
        {
            PlayerPrefs.SetInt("TotalMoney", 500);
            playersMoney = 500;
        }
        // A balance of 0 saved while the lost-money dialog was up brings the dialog back.
        if (playersMoney == 0)
        {
            lostMoney = true;
        }
        spinOne = GameObject.Find("Spinner1");
        spinTwo = GameObject.Find("Spinner2");
        spinThree = GameObject.Find("Spinner3");
        creditsObj = GameObject.Find("Credits");
        winObj = GameObject.Find("Winnings");
        betObj = GameObject.Find("Bet");
        betGUI = bet.ToString();
        betObj.SendMessage("MyText", betGUI);
        moneyGUI = playersMoney.ToString();
        creditsObj.SendMessage("MyText", moneyGUI);
        manage = GameObject.Find("AdManager");
    }

    public virtual void Update()
    {
        // TouchThem is started as a coroutine each frame so that its two-second bet warning can
        // wait without holding up Update.
        StartCoroutine(TouchThem());
    }

    public virtual void OnGUI()
    {
        if (doneSpinning)
        {
            if (GUI.Button(new Rect(_w - _w / 3 - 5, 2, _w / 3, 50), "Show Payouts", textStyle))
            {
                showPayout = !showPayout;
            }
            if (GUI.Button(new Rect(5, 2, _w / 3, 50), "Menu", textStyle))
            {
                Application.LoadLevel(0);
            }
            if (showPayout)
            {
                GUI.Label(new Rect(_w / 2 - _w / 2.2f, 150, _w / 1.1f, _w / 1.1f), payoutImage, picStyle);
            }
            if (lowerBet)
            {
                GUI.Box(new Rect(_w / 2 - _w / 3, _h / 2 - _h / 3, _w / 1.5f, _h / 1.5f), string.Empty);
                GUILayout.BeginArea(new Rect(_w / 2 - _w / 3, _h / 2 - _h / 3, _w / 1.5f, _h / 1.5f));
                GUI.Label(new Rect(5, 5, _w / 1.5f - 5, _w / 1.5f - 5), "Decrease your bet to something you can afford.", textStyle2);
                GUILayout.EndArea();
            }
        }
        // Shown whenever the balance has run out; clearing doneSpinning every frame blocks
        // spinning and bet changes until a button here is pressed.
        if (lostMoney)
        {
            doneSpinning = false;
            GUI.Box(new Rect(_w / 2 - _w / 2.6f, _h / 2 - _h / 2.6f, _w / 1.3f, _h / 1.3f), string.Empty);
            GUILayout.BeginArea(new Rect(_w / 2 - _w / 2.6f, _h / 2 - _h / 2.6f, _w / 1.3f, _h / 1.3f));
            GUI.Label(new Rect(0, 15, _w / 1.3f, 120), "It seems you have lost all your money.", textStyle2);
            // Resets the stored balance to 500 before returning to the menu, so the next session
            // starts funded.
            if (GUI.Button(new Rect(0, _h / 1.3f - 110, _w / 1.3f / 2, 100), "Menu", textStyle))
            {
                PlayerPrefs.SetInt("TotalMoney", 500);
                Application.LoadLevel(0);
            }
            if (GUI.Button(new Rect(_w / 1.3f / 2, _h / 1.3f - 110, _w / 1.3f / 2, 100), "Play Again", textStyle))
            {
                playersMoney = 500;
                moneyGUI = playersMoney.ToString();
                creditsObj.SendMessage("MyText", moneyGUI);
                doneSpinning = true;
                PlayerPrefs.SetInt("TotalMoney", 500);
                lostMoney = false;
            }
            GUILayout.EndArea();
        }
    }

    public virtual IEnumerator TouchThem()
    {
        RaycastHit hit;
        // A released tap casts a ray from cam up to 20 units; it is ignored during a spin or while
        // the payout picture is open.
        if (Input.GetMouseButtonUp(0) && doneSpinning && !showPayout && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, 20))
        {
            if (hit.transform.tag == "Spin")
            {
                if (playersMoney >= bet)
                {
                    StartCoroutine(Spin());
                    audio.PlayOneShot(spinSound);
                }
                // With less than the bet but more than zero, the warning shows for two seconds
                // instead of a spin; at zero nothing is done here.
                if (playersMoney < bet && playersMoney != 0)
                {
                    lowerBet = true;
                    yield return new WaitForSeconds(2f);
                    lowerBet = false;
                }
            }
            // The bet moves one credit per tap and stays between 1 and 20; for example, a tap on
            // More at 20 does nothing.
            if (hit.transform.tag == "More" && bet < 20)
            {
                bet++;
                betGUI = bet.ToString();
                betObj.SendMessage("MyText", betGUI);
            }
            if (hit.transform.tag == "Less" && bet > 1)
            {
                bet--;
                betGUI = bet.ToString();
                betObj.SendMessage("MyText", betGUI);
            }
        }
    }

    public virtual IEnumerator Spin()
    {
        // Input is closed and the bet is charged before the symbols are chosen, so any win is
        // added to the already reduced balance.
        doneSpinning = false;
        TakeBet();
        winObj.SendMessage("MyText", "0000");
        // Symbols depend on sinceWin: 0 to 2 use the hard pool, 3 and 4 use the easy pool, 5 and 6
        // copy the first reel onto the second so only the third decides, and 7 gives all three
        // reels one value from 0 to 5, which always wins.
        if (sinceWin < 3)
        {
            firstRandom = RuntimeServices.UnboxInt32(mixedHat[UnityEngine.Random.Range(6, 18)]);
            secondRandom = RuntimeServices.UnboxInt32(mixedHat[UnityEngine.Random.Range(6, 18)]);
            thirdRandom = RuntimeServices.UnboxInt32(mixedHat[UnityEngine.Random.Range(6, 18)]);
        }
        if (sinceWin == 4 || sinceWin == 3)
        {
            firstRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
            secondRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
            thirdRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
        }
        if (sinceWin == 5 || sinceWin == 6)
        {
            firstRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
            secondRandom = firstRandom;
            thirdRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
        }
        if (sinceWin == 7)
        {
            forSureWinNumber = UnityEngine.Random.Range(0, 6);
            firstRandom = forSureWinNumber;
            secondRandom = forSureWinNumber;
            thirdRandom = forSureWinNumber;
        }
        yield return new WaitForSeconds(0.15f);
        spinOne.SendMessage("StartSpin", firstRandom);
        yield return new WaitForSeconds(0.15f);
        spinTwo.SendMessage("StartSpin", secondRandom);
        yield return new WaitForSeconds(0.15f);
        spinThree.SendMessage("StartSpin", thirdRandom);
    }

    /// <summary>
    /// Each reel's SpinLogic sends this when it stops; the third call of a spin waits 0.25 seconds,
    /// reopens input and evaluates the result in Odds.
    /// </summary>
    public virtual IEnumerator DelayTime()
    {
        delayDone++;
        if (delayDone == 3)
        {
            yield return new WaitForSeconds(0.25f);
            doneSpinning = true;
            delayDone = 0;
            Odds();
        }
    }

    public virtual void Odds()
    {
        adCount++;
        if (adCount == 5)
        {
            manage.SendMessage("LoadAd");
        }
        if (adCount >= 8)
        {
            adCount = 0;
            manage.SendMessage("ShowAd");
        }
        // doneSpinning is already true here because DelayTime sets it just before calling Odds. A
        // win returns early and leaves FindWinnings to save the balance.
        if (firstRandom == secondRandom && firstRandom == thirdRandom && doneSpinning)
        {
            StartCoroutine(FindWinnings());
            sinceWin = 0;
            return;
        }
        // A loss lengthens the run that makes later spins easier, saves the balance, and opens the
        // lost-money dialog once the balance reaches 0.
        sinceWin++;
        PlayerPrefs.SetInt("TotalMoney", playersMoney);
        if (playersMoney == 0)
        {
            lostMoney = true;
        }
    }

    public virtual void TakeBet()
    {
        playersMoney -= bet;
        moneyGUI = playersMoney.ToString();
        creditsObj.SendMessage("MyText", moneyGUI);
    }

    /// <summary>
    /// Pays the bet times a multiplier set by the matched symbol: 25, 15, 10, 8, 5 and 2 for
    /// symbols 0 to 5. For example, three 3s at a bet of 5 pay 40.
    /// </summary>
    public virtual IEnumerator FindWinnings()
    {
        if (firstRandom == 0)
        {
            audio.PlayOneShot(winSound);
            winnings = bet * 25;
            playersMoney += winnings;
        }
        if (firstRandom == 1)
        {
            winnings = bet * 15;
            playersMoney += winnings;
        }
        if (firstRandom == 2)
        {
            winnings = bet * 10;
            playersMoney += winnings;
        }
        if (firstRandom == 3)
        {
            winnings = bet * 8;
            playersMoney += winnings;
        }
        if (firstRandom == 4)
        {
            winnings = bet * 5;
            playersMoney += winnings;
        }
        if (firstRandom == 5)
        {
            winnings = bet * 2;
            playersMoney += winnings;
        }
        PlayerPrefs.SetInt("TotalMoney", playersMoney);
        moneyGUI = playersMoney.ToString();
        creditsObj.SendMessage("MyText", moneyGUI);
        winGUI = winnings.ToString();
        winObj.SendMessage("MyText", winGUI);
        yield return new WaitForSeconds(0.6f);
        audio.PlayOneShot(winSound);
    }

    /// <summary>
    /// Makes the same symbol choice and charge as Spin, but within one frame, starting all three
    /// reels at once with no stagger.
    /// </summary>
    public virtual void TestWin()
    {
        doneSpinning = false;
        TakeBet();
        winObj.SendMessage("MyText", "0000");
        if (sinceWin < 3)
        {
            firstRandom = RuntimeServices.UnboxInt32(mixedHat[UnityEngine.Random.Range(6, 18)]);
            secondRandom = RuntimeServices.UnboxInt32(mixedHat[UnityEngine.Random.Range(6, 18)]);
            thirdRandom = RuntimeServices.UnboxInt32(mixedHat[UnityEngine.Random.Range(6, 18)]);
        }
        if (sinceWin == 4 || sinceWin == 3)
        {
            firstRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
            secondRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
            thirdRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
        }
        if (sinceWin == 5 || sinceWin == 6)
        {
            firstRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
            secondRandom = firstRandom;
            thirdRandom = RuntimeServices.UnboxInt32(mixedHatEasy[UnityEngine.Random.Range(0, 9)]);
        }
        if (sinceWin == 7)
        {
            forSureWinNumber = UnityEngine.Random.Range(0, 6);
            firstRandom = forSureWinNumber;
            secondRandom = forSureWinNumber;
            thirdRandom = forSureWinNumber;
        }
        spinOne.SendMessage("StartSpin", firstRandom);
        spinTwo.SendMessage("StartSpin", secondRandom);
        spinThree.SendMessage("StartSpin", thirdRandom);
    }
}

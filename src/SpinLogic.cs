/*
 * Spins one reel around its local y axis after StartSpin and stops it on the requested symbol.
 * Symbols sit 60 degrees apart, with symbol n at 360 minus 60 times n and 0 at 0, so 1 is at 300
 * and 5 is at 60. On stopping, the reel snaps to that exact angle, reports to the GameLogic object
 * through DelayTime and plays stopSound.
 */
using System;
using UnityEngine;

[Serializable]
public class SpinLogic : MonoBehaviour
{
    private float newPosition;

    private float t;

    private float duration = 2.2f;

    private bool started;

    private GameObject logicManager;

    private int randomNumber;

    private float spinSpeed;

    private float theAngle;

    public AudioClip stopSound;

    public virtual void Start()
    {
        newPosition = transform.localEulerAngles.x;
        logicManager = GameObject.Find("GameLogic");
    }

    public virtual void Update()
    {
        if (started)
        {
            SpinFunction();
        }
    }

    public virtual void SpinFunction()
    {
        // Speed falls linearly from 900 to 125 degrees per second as t goes from 0 to 1 over
        // duration, which is 2.2 seconds; Lerp clamps t, so afterwards the reel turns at 125.
        spinSpeed = Mathf.Lerp(900, 125, t);
        if (t < 1)
        {
            t += Time.deltaTime / duration;
        }
        transform.Rotate(new Vector3(0, spinSpeed, 0) * Time.deltaTime);
        // Stopping is only tried below 140 degrees per second, which needs t above 760/775, about
        // 0.98, or roughly 2.16 seconds after StartSpin; the reel then keeps turning until its
        // angle is within 3 degrees of the target.
        if (spinSpeed < 140)
        {
            theAngle = transform.localEulerAngles.y;
            if (randomNumber == 0)
            {
                if ((theAngle > 357 && theAngle < 360) || (theAngle > 0 && theAngle < 3))
                {
                    started = false;
                    transform.localEulerAngles = new Vector3(0, 0, 0);
                    logicManager.SendMessage("DelayTime");
                    audio.PlayOneShot(stopSound);
                }
            }
            if (randomNumber == 1 && theAngle > 297 && theAngle < 303)
            {
                started = false;
                transform.localEulerAngles = new Vector3(0, 300, 0);
                logicManager.SendMessage("DelayTime");
                audio.PlayOneShot(stopSound);
            }
            if (randomNumber == 2 && theAngle > 237 && theAngle < 243)
            {
                started = false;
                transform.localEulerAngles = new Vector3(0, 240, 0);
                logicManager.SendMessage("DelayTime");
                audio.PlayOneShot(stopSound);
            }
            if (randomNumber == 3 && theAngle > 177 && theAngle < 183)
            {
                started = false;
                transform.localEulerAngles = new Vector3(0, 180, 0);
                logicManager.SendMessage("DelayTime");
                audio.PlayOneShot(stopSound);
            }
            if (randomNumber == 4 && theAngle > 117 && theAngle < 123)
            {
                started = false;
                transform.localEulerAngles = new Vector3(0, 120, 0);
                logicManager.SendMessage("DelayTime");
                audio.PlayOneShot(stopSound);
            }
            if (randomNumber == 5 && theAngle > 57 && theAngle < 63)
            {
                started = false;
                transform.localEulerAngles = new Vector3(0, 60, 0);
                logicManager.SendMessage("DelayTime");
                audio.PlayOneShot(stopSound);
            }
        }
    }

    /// <summary>
    /// Resetting t restarts the slowdown from 900 degrees per second, and the target symbol is held
    /// until the reel stops.
    /// </summary>
    public virtual void StartSpin(int newNum)
    {
        t = 0;
        randomNumber = newNum;
        started = true;
    }
}

// Stand-in for the ad service that the game's "AdManager" object carries: it only says that an
// ad was loaded or shown.
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public virtual void LoadAd()
    {
        Engine.Print("ad loaded");
    }

    public virtual void ShowAd()
    {
        Engine.Print("ad shown");
    }
}

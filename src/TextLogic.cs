/*
 * Sets the text and color of this object's GUIText; MainLogic sends MyText by name to show the
 * balance, the bet and the winnings, and the color methods switch the color.
 */
using System;
using UnityEngine;

[Serializable]
public class TextLogic : MonoBehaviour
{
    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void MakeRed()
    {
        guiText.color = Color.red;
    }

    public virtual void MakeGreen()
    {
        guiText.color = Color.green;
    }

    public virtual void MakeBlue()
    {
        guiText.color = Color.blue;
    }

    public virtual void MakeYellow()
    {
        guiText.color = Color.yellow;
    }

    public virtual void MyText(string word)
    {
        gameObject.guiText.text = word;
    }
}

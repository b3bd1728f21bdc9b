/*
 * Writes a given string into the assigned TextMesh's displayed text.
 */
using UnityEngine;

public class TextUI : BaseUI
{
    public TextMesh _text;

    public void SetText(string text)
    {
        _text.text = text;
    }
}

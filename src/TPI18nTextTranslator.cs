/*
 * On each enable, replaces the text of this object's TextMesh (when textMesh is set) or of its UI
 * Text with TPI18n.GetText of its current text, so the authored text acts as the lookup key. A
 * failure is logged and leaves the text unchanged.
 */
using System;
using FendaDex;
using UnityEngine;
using UnityEngine.UI;

public class TPI18nTextTranslator : MonoBehaviour
{
    public bool textMesh;
    #region Delegates
    void OnEnable()
    {
        if (textMesh)
        {
            TextMesh curText = GetComponent<TextMesh>();
            if (curText != null)
            {
                try
                {
                    // Runs on every enable, so after a re-enable the already translated text
                    // becomes the next lookup key.
                    curText.text = TPI18n.GetText(curText.text);
                }
                catch (Exception e)
                {
                    FenleLix.LogError("TPI18nTextTranslator. " + e, 1);
                }
            }
        }
        else
        {
            Text curText = GetComponent<Text>();
            if (curText != null)
            {
                try
                {
                    curText.text = TPI18n.GetText(curText.text);
                }
                catch (Exception e)
                {
                    FenleLix.LogError("TPI18nTextTranslator. " + e, 1);
                }
            }
        }
    }
    #endregion
}

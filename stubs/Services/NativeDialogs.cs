// Stand-in for the Android native dialogs plugin (StanNativeDialog, AndroidRateUsPopUp; phone UI not available here): prints the dialog; the player's `answer yes|no` answers it.
using System;
using UnityEngine;

public enum AndroidDialogResult
{
    YES,
    NO
}

public static class StanNativeDialog
{
    static Action<AndroidDialogResult> open;

    public static void TwoButtonDialog(string title, string message, Action<AndroidDialogResult> callback, string yes, string no)
    {
        open = callback;
        // Only logs the dialog; no dialog appears, and the callback runs only when Answer is
        // called.
        Debug.Log("Dialog: " + title + " | " + message + " [" + yes + "] [" + no + "]");
    }

    public static void Answer(bool yes)
    {
        Action<AndroidDialogResult> callback = open;
        open = null;
        if (callback == null)
        {
            Debug.Log("Dialog: none open");
        }
        else
        {
            callback(yes ? AndroidDialogResult.YES : AndroidDialogResult.NO);
        }
    }
}

public class AndroidRateUsPopUp
{
    AndroidRateUsPopUp()
    {
    }

    public static AndroidRateUsPopUp Create(string title, string message, string url, string rate, string close, string later)
    {
        Debug.Log("Rate us: " + title + " | " + message + " (" + url + ") [" + rate + "] [" + close + "] [" + later + "]");
        return new AndroidRateUsPopUp();
    }
}

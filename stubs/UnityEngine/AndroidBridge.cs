// Stand-in for the game's bridge to the Android device's native dialogs (AndroidBridge: alerts
// with up to three buttons and a loading indicator). This is a plain stand-in written from the
// game's calls, not that product's code. There is no device: the open alert and the loading text
// are kept here for the host to show and answer.

using System;
using System.Collections.Generic;

public static class AndroidBridge
{
    public delegate void AlertButtonHandler(string button);

    // Raised with the label of the button the player chose.
    public static event AlertButtonHandler onAlertButtonClicked;

    // Host side: the console host and the tests use the members below to see the open alert or
    // loading text and to press an alert button; the game does not call them.

    // Title, message, then the non-empty button labels; null while no alert is open.
    public static string[] CurrentAlert;

    // The loading indicator's text; null while it is hidden.
    public static string LoadingText;

    // Raised with a copy of CurrentAlert each time an alert opens.
    public static event Action<string[]> onAlertShown;

    // Raised with the new LoadingText (null when hidden) each time it changes.
    public static event Action<string> onLoadingChanged;

    // Presses a button of the open alert: if one is open and label is one of its buttons, the
    // alert closes, onAlertButtonClicked(label) is raised and true is returned; else false.
    public static bool ClickAlertButton(string label)
    {
        string[] alert = CurrentAlert;
        if (alert == null || label == null)
        {
            return false;
        }

        bool found = false;
        for (int i = 2; i < alert.Length; ++i)
        {
            if (alert[i] == label)
            {
                found = true;
                break;
            }
        }
        if (!found)
        {
            return false;
        }

        CurrentAlert = null;
        AlertButtonHandler handler = onAlertButtonClicked;
        if (handler != null)
        {
            handler(label);
        }
        return true;
    }

    // Game side.

    // Opens an alert; one already open is replaced.
    public static void ShowAlert(string title, string message, string button1, string button2, string button3 = "")
    {
        List<string> alert = new List<string>();
        alert.Add(title ?? string.Empty);
        alert.Add(message ?? string.Empty);
        foreach (string button in new string[] { button1, button2, button3 })
        {
            if (!string.IsNullOrEmpty(button))
            {
                alert.Add(button);
            }
        }

        CurrentAlert = alert.ToArray();
        Action<string[]> handler = onAlertShown;
        if (handler != null)
        {
            handler((string[])CurrentAlert.Clone());
        }
    }

    public static void ShowLoading(string title, string message)
    {
        string text = title ?? string.Empty;
        if (!string.IsNullOrEmpty(message))
        {
            text = text.Length > 0 ? text + " " + message : message;
        }

        LoadingText = text;
        Action<string> handler = onLoadingChanged;
        if (handler != null)
        {
            handler(LoadingText);
        }
    }

    public static void HideLoading()
    {
        if (LoadingText == null)
        {
            return;
        }

        LoadingText = null;
        Action<string> handler = onLoadingChanged;
        if (handler != null)
        {
            handler(null);
        }
    }
}

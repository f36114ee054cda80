// Stand-in for the Prime31 Etcetera plug-in (Android native alerts): an alert waits until the host answers a button.
using System;
using UnityEngine;

/// <summary>Native alerts. showAlert remembers and logs the alert; the host answers it with AnswerAlert.</summary>
public static class EtceteraAndroid
{
    /// <summary>An open alert: title, message and its button texts.</summary>
    public sealed class Alert
    {
        public readonly string title;
        public readonly string message;
        public readonly string[] buttons;

        internal Alert(string title, string message, string[] buttons)
        {
            this.title = title;
            this.message = message;
            this.buttons = buttons;
        }

        /// <summary>"title: message [button] [button]".</summary>
        public override string ToString()
        {
            return title + ": " + message + " [" + string.Join("] [", buttons) + "]";
        }
    }

    /// <summary>The alert on screen, or null (for the host's show). A new alert replaces the open one.</summary>
    public static Alert OpenAlert { get; private set; }

    public static void showAlert(string title, string message, string positiveButton)
    {
        Show(new Alert(title, message, new[] { positiveButton }));
    }

    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
        Show(new Alert(title, message, new[] { positiveButton, negativeButton }));
    }

    static void Show(Alert alert)
    {
        OpenAlert = alert;
        Debug.Log("Alert: " + alert);
    }

    /// <summary>
    /// For the host: presses the button with that text on the open alert, which closes it and raises
    /// EtceteraAndroidManager.alertButtonClickedEvent with the text. With no open alert or no such
    /// button, it logs why and does nothing.
    /// </summary>
    public static void AnswerAlert(string button)
    {
        if (OpenAlert == null)
        {
            Debug.Log("Alert: no alert is open");
            return;
        }
        if (Array.IndexOf(OpenAlert.buttons, button) < 0)
        {
            Debug.Log("Alert: no button \"" + button + "\" on " + OpenAlert);
            return;
        }
        OpenAlert = null;
        EtceteraAndroidManager.RaiseAlertButtonClicked(button);
    }
}

/// <summary>The alert events.</summary>
public static class EtceteraAndroidManager
{
    public static event Action<string> alertButtonClickedEvent;

    internal static void RaiseAlertButtonClicked(string button)
    {
        alertButtonClickedEvent?.Invoke(button);
    }
}

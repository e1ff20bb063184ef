/*
 * Shows Android native alert dialogs through the Prime31 Etcetera plugin, with localized text for
 * disconnection and quit prompts. Each show call adds the caller's callback to the plugin's static
 * button-clicked event before opening the dialog. The callback stays subscribed until
 * ClearAlertCallback is called with the same delegate, so callers must unsubscribe it or it will
 * also receive clicks from later alerts.
 */
using Prime31;
using System;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public class NativeAlert
    {
        /// <summary>
        /// All texts come from the "UI" table via Language.Get; this prompt has a single retry
        /// button.
        /// </summary>
        public static void ShowDisconnectionAlert(Action<string> buttonCallback)
        {
            string alertTitle = Language.Get("UI_DISCONNECTION_ALERT_TITLE", "UI");
            string alertMessage = Language.Get("UI_DISCONNECTION_ALERT_MESSAGE", "UI");
            string alertButton = (Language.Get("UI_DISCONNECTION_ALERT_RETRY_BUTTON", "UI"));

            ShowAlert(alertTitle, alertMessage, alertButton, buttonCallback);
        }

        /// <summary>
        /// Two-button variant: the positive and negative labels go to the accept and cancel
        /// buttons.
        /// </summary>
        public static void ShowQuitAlert(Action<string> buttonCallback)
        {
            string alertTitle = Language.Get("UI_QUIT_ALERT_TITLE", "UI");
            string alertMessage = Language.Get("UI_QUIT_ALERT_MESSAGE", "UI");
            string alertButton = (Language.Get("UI_QUIT_ALERT_POSITIVE_BUTTON", "UI"));
            string cancelButton = (Language.Get("UI_QUIT_ALERT_NEGATIVE_BUTTON", "UI"));

            ShowAlert(alertTitle, alertMessage, alertButton, cancelButton, buttonCallback);
        }

        public static void ShowAlert(string alertTitle, string alertMessage, string alertButton, Action<string> buttonCallback)
        {
            Debug.LogWarning("ShowAlert");
            // Adding the same delegate twice makes it run twice per click, and one
            // ClearAlertCallback call removes only one of those copies.
            EtceteraAndroidManager.alertButtonClickedEvent += buttonCallback;
            EtceteraAndroid.showAlert(alertTitle, alertMessage, alertButton);
        }

        public static void ShowAlert(string alertTitle, string alertMessage, string acceptButton, string cancelButton, Action<string> buttonCallback)
        {
            Debug.LogWarning("ShowAlert");
            EtceteraAndroidManager.alertButtonClickedEvent += buttonCallback;
            EtceteraAndroid.showAlert(alertTitle, alertMessage, acceptButton, cancelButton);
        }

        /// <summary>
        /// Removal matches by delegate equality, so pass the same method and target that were
        /// subscribed.
        /// </summary>
        public static void ClearAlertCallback(Action<string> buttonCallback)
        {
            EtceteraAndroidManager.alertButtonClickedEvent -= buttonCallback;
        }
    }
}

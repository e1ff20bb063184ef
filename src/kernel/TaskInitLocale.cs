/*
 * Task that switches the game language at startup to the language forced in kernel settings, or
 * else to the device language. It completes even when switching fails.
 */
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace zaltanix.kernel {

    public class TaskInitLocale : Task {
        [Inject] private KernelSettings _kernelSettings;

        protected override void DoStart() {
            dontRunAgain = true;

            try {
                // A false result or an exception is only logged, so startup continues in whatever
                // language was active.
                bool localLocalizationSuccess = Language.SwitchLanguage(GetRequiredLanguage());

                if (!localLocalizationSuccess) {
                    Debug.LogError("Local localization loading failed");
                }
            } catch (System.Exception e) {
                Debug.LogError("Local localization loading exception: " + e.Message);
            }

            Complete();
        }
        
        private LanguageCode GetRequiredLanguage() {
            // A forcedLanguage of 0 means no language is forced. Any other value is matched to
            // LanguageCode by name, so a name missing there makes Enum.Parse throw, which DoStart
            // catches.
            var language = (int) _kernelSettings.forcedLanguage == 0 
                ? LanguageUtil.GetLanguageCode(LanguageUtil.GetDeviceLanguage())
                : (LanguageCode)System.Enum.Parse(typeof(LanguageCode), _kernelSettings.forcedLanguage.ToString());

            return language;
        }
    }
}

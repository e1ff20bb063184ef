/*
 * Editor-created UI configuration asset holding the menu list and a main-menu-stack flag.
 */
using UnityEngine;

namespace zaltanix.ui {
    [CreateAssetMenu(fileName = "UISettings", menuName = "Zaltanix/UI Settings")]
    public class UISettings : ScriptableObject {
        public MenuModel[]  menus;
        public bool         isLastMainMenuStackEnabled = false;

        /// <summary>
        /// Linear scan returning the first menu whose menuName matches exactly, or null when none
        /// does.
        /// </summary>
        public MenuModel GetMenuByName(string menuName) {
            for (int i = 0; i < menus.Length; i++) {
                var menu = menus[i];
                if (menu.menuName == menuName) {
                    return menu;
                }
            }

            return null;
        }
    }
} // zaltanix

/*
 * Hides, at once and through UIManager, every menu name in UISettings (CloseAllNow) or only those
 * marked isPopup (CloseAllPopupsNow).
 */
using DoozyUI;
using Zenject;

namespace zaltanix.ui
{
    /// <summary>
    /// Closes the menus that UISettings lists, through the UI plug-in.
    /// </summary>
    public class MenuController
    {
        [Inject] private UISettings _settings = null;

        public void CloseAllNow()
        {
            Close(false);
        }

        public void CloseAllPopupsNow()
        {
            Close(true);
        }

        private void Close(bool onlyPopups)
        {
            foreach (MenuModel menu in _settings.menus)
            {
                if (!onlyPopups || menu.isPopup)
                {
                    // Both flags are true: the element is hidden instantly and disabled.
                    UIManager.HideUiElement(menu.menuName, true, true);
                }
            }
        }
    }
}

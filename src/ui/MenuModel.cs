using System;

namespace zaltanix.ui
{
    /// <summary>
    /// A menu that UISettings lists, by the name of its UI element.
    /// </summary>
    [Serializable]
    public class MenuModel
    {
        public string menuName;
        public bool isPopup;
    }
}

/*
 * Maps a key string to a Unity Color; only the contract is declared.
 */
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public interface IColorLibrary
    {
        Color GetAssociatedColor(string key);
    }
}

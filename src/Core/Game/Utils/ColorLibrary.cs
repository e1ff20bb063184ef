/*
 * Asset that maps string keys to colors through an inspector-filled array, with a fallback color
 * for keys it does not hold.
 */
using System;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    [CreateAssetMenu(fileName = "ColorLibrary", menuName = "Zaltanix/Settings/Color Library")]
    public class ColorLibrary : ScriptableObject, IColorLibrary
    {
        [Serializable]
        public struct ColorLibraryNode
        {
            public string key;
            public Color color;
        }

        public Color defaultColor = Color.white;
        public ColorLibraryNode[] colors;

        /// <summary>
        /// Scans the array in order and returns the first entry whose key equals the argument, so a
        /// later duplicate key is never reached; an unmatched key returns defaultColor.
        /// </summary>
        public Color GetAssociatedColor(string key)
        {

            for (int i = 0; i < colors.Length; i++)
            {
                if (colors[i].key == key)
                {
                    return colors[i].color;
                }
            }

            return defaultColor;
        }
    }
}

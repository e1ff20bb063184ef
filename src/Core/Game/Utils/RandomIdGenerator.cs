/*
 * Builds an ID from "ID", the current UTC timestamp, a dash, and a random number from 100000 up to
 * int.MaxValue - 1 (the upper bound is exclusive).
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public class RandomIdGenerator : MonoBehaviour
    {
        public static string GenerateNewId()
        {
            return "ID" + DateTimeExtensions.ToTimestamp(System.DateTime.UtcNow) + "-" + Random.Range(100000, int.MaxValue).ToString();
        }
    }
}

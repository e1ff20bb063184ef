/*
 * Names the server's numeric result codes, grouped by range: 2 and 4 for call and connection
 * errors, the 300s for items, the 500s for inventory and the 1800s for chests.
 */
namespace zaltanix {
    /// <summary>
    /// Server result codes by name, with the numbers ErrorCodesInverse lists.
    /// </summary>
    public static class ErrorCodes {
        /// <summary>
        /// Being const, these values are fixed at build time in every place that uses them.
        /// </summary>
        public const int ResultCallError = 2;
        public const int ConnectionError = 4;
        public const int ItemsNone = 300;
        public const int ItemsInvalidOperation = 302;
        public const int ItemsNoQuantity = 304;
        public const int ItemsInvalidInstanceId = 313;
        public const int ItemsCraftingInsufficientItems = 351;
        public const int ItemsSourceItemNotFound = 352;
        public const int ItemsCraftingNotEnoughResources = 353;
        public const int InventoryFull = 507;
        public const int InventoryInvalidSlot = 512;
        public const int InventoryInvalidInstanceId = 513;
        public const int ChestsNotEnoughResources = 1801;
        public const int ChestsInvalidInstanceId = 1813;
        public const int ChestsInvalidState = 1816;
        public const int ChestsInvalidTime = 1850;
    }
}

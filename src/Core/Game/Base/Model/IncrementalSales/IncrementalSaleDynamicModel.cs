using System;

namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    /// <summary>
    /// Sale record stored in the data source under id. Prices and amounts are whole numbers of the
    /// resource named in resource.
    /// </summary>
    [System.Serializable]
    public class IncrementalSaleDynamicModel
    {
        public string        id;                       // Id with which the instance is stored on the DataSource
        public string        prize;                    // Actual Id of the prize. It can be an Item or a Chest
        public string        type;                     // Type of prize         
        public int           amount;                   // Prize amount is purchases
        public int           limit;                    // Maximum amount purchases allowed
        public string        resource;                 // Type of resource necessary to make the purchase (gold or blazes)
        public int           base_price;               // Base price of the Prize
        /// <summary>
        /// An int, so only whole-number multipliers can be expressed.
        /// </summary>
        public int           by_purchase_multiplier;   // Base price multiplier depending on number of purchses made
        public int           times_purchased;          // Number of times the prize has been bought
        /// <summary>
        /// Timestamp held as int, like the quest dates.
        /// </summary>
        public int           end_time;                 // Timestamp of when the sale ends and is removed from the game
    }
}

/*
 * Wraps an IncrementalSaleDynamicModel and exposes its fields as read-only properties. The
 * exception is Id, which both reads and writes the wrapped model's id.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public class IncrementalSale : IIncrementalSale, IModel
    {
        public string Id
        {
            get { return Data.id; } 
            set { Data.id = value; }
        }

        public IncrementalSaleDynamicModel Data { get; private set; }

        public string   Prize                   => Data.prize;
        public string   Type                    => Data.type;
        public int      Amount                  => Data.amount;
        public int      Limit                   => Data.limit;
        public string   Resource                => Data.resource;
        public int      BasePrice               => Data.base_price;
        public int      Multiplier              => Data.by_purchase_multiplier;
        public int      TimesPurchased          => Data.times_purchased;
        public int      EndTime                 => Data.end_time;
        
        /// <summary>
        /// Must be called before any property is read, since each property goes through Data, which
        /// stays null until then; calling it again swaps the wrapped data.
        /// </summary>
        public virtual void AssociateWith(IncrementalSaleDynamicModel data)
        {
            Data = data;
        }
    }
}

/*
 * Describes an incremental sale: AssociateWith ties it to its dynamic data, and the other members
 * expose its id, prize, price figures, purchase count and end time.
 */
namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public interface IIncrementalSale
    {
        string Id { get; set; }
        IncrementalSaleDynamicModel Data { get; }
        string Prize { get; }
        string Type { get; }
        int Amount { get; }
        int Limit { get; }
        string Resource { get; }
        int BasePrice { get; }
        int Multiplier { get; }
        int TimesPurchased { get; }
        int EndTime { get; }
        void AssociateWith(IncrementalSaleDynamicModel data);
    }
}

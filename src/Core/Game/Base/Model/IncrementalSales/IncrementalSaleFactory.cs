/*
 * Zenject factory whose Create resolves IIncrementalSale through the container's binding.
 */
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public class IncrementalSaleFactory : Factory<IIncrementalSale>
    {
    }
}

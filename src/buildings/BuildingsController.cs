/*
 * Exposes a ResourcesWarehouse that Zenject injects into a property with a private setter.
 */
using zaltanix.resources;
using Zenject;

namespace zaltanix.buildings
{
    public class BuildingsController
    {
        [Inject] public ResourcesWarehouse resources { get; private set; }
    }
}

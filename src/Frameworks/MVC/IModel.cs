namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// A model that warehouses keep by its id.
    /// </summary>
    public interface IModel
    {
        string Id { get; }
    }
}

/*
 * Each analytics event is modelled as a path of strings and a dictionary of string values. Each
 * subclass fixes the order in which its constructor arguments enter the path and the keys under
 * which the rest enter the values. ToString flattens both into one line, which the log provider
 * prints.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// An event: its kind, a path of categories ending in its name, and its values.
    /// </summary>
    public abstract class AnalyticsEvent
    {
        public string[] Path { get; protected set; }
        public IDictionary<string, string> Values { get; protected set; }

        protected AnalyticsEvent(IEnumerable<string> path, IDictionary<string, string> values)
        {
            // Null entries in the path become empty strings, and a null values dictionary becomes
            // an empty one; values inside the dictionary may still be null.
            Path = path.Select(p => p ?? "").ToArray();
            Values = values ?? new Dictionary<string, string>();
        }

        public override string ToString()
        {
            // For example, ResourceEvent(Addition, "shop", "sword", 5f, "gold") prints
            // "ResourceEvent Addition/gold/shop/sword {amount=5}".
            return GetType().Name + " " + string.Join("/", Path) + " {" + string.Join(", ", Values.Select(v => v.Key + "=" + v.Value)) + "}";
        }
    }

    public class DesignEvent : AnalyticsEvent
    {
        /// <summary>
        /// The name goes last: categories {"ui", "menu"} with name "open" give the path
        /// ui/menu/open.
        /// </summary>
        public DesignEvent(string name, Dictionary<string, string> values, string[] categories)
            : base(categories.Concat(new[] { name }), values)
        {
        }

        public DesignEvent(string name, Dictionary<string, string> values, List<string> categories)
            : this(name, values, categories.ToArray())
        {
        }
    }

    public class ResourceEvent : AnalyticsEvent
    {
        public enum EType
        {
            Addition,
            Substraction
        }

        /// <summary>
        /// The resource comes before the context in the path, and the amount is stored as text
        /// formatted with the current culture.
        /// </summary>
        public ResourceEvent(EType type, string context, string itemId, float amount, string resource)
            : base(new[] { type.ToString(), resource, context, itemId }, new Dictionary<string, string> { { "amount", amount.ToString() } })
        {
        }
    }

    public class BusinessEvent : AnalyticsEvent
    {
        /// <summary>
        /// Here the context leads the path, ahead of code and id.
        /// </summary>
        public BusinessEvent(string code, string id, float priceValue, string price, string currencyCode, string context, string receipt, string signature)
            : base(new[] { context, code, id }, new Dictionary<string, string>
            {
                { "priceValue", priceValue.ToString() }, { "price", price }, { "currency", currencyCode },
                { "receipt", receipt }, { "signature", signature }
            })
        {
        }
    }

    public class CheckoutInitiatedEvent : AnalyticsEvent
    {
        public CheckoutInitiatedEvent(string code, string id, float priceValue, string currencyCode)
            : base(new[] { code, id }, new Dictionary<string, string> { { "priceValue", priceValue.ToString() }, { "currency", currencyCode } })
        {
        }
    }

    public class ErrorEvent : AnalyticsEvent
    {
        public enum ESeverity
        {
            Debug,
            Info,
            Warning,
            Error
        }

        public ErrorEvent(string name, ESeverity severity, string message)
            : base(new[] { severity.ToString(), name }, new Dictionary<string, string> { { "message", message } })
        {
        }
    }

    public class VideoAdEvent : AnalyticsEvent
    {
        public enum VIDEO_AD_EVENT_ACTION
        {
            Available,
            NoVideos,
            MaxVideos,
            Saw,
            Cancelled
        }

        /// <summary>
        /// With no provider given, the "provider" value is null and ToString prints it as
        /// "provider=".
        /// </summary>
        public VideoAdEvent(VIDEO_AD_EVENT_ACTION action, string context, string adProvider = null)
            : base(new[] { "Video", action.ToString() }, new Dictionary<string, string> { { "context", context }, { "provider", adProvider } })
        {
        }
    }
}

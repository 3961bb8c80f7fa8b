/*
 * The six values of a bug report that SubmitForm serializes to JSON and posts: plugin id, the
 * reporter's account, title, module, contact number and details.
 */
namespace PluginHost
{
    internal sealed class NotifyPayload<T1, T2, T3, T4, T5, T6>
    {
        public NotifyPayload(T1 pluginId, T2 qq, T3 title, T4 module, T5 contact, T6 detail)
        {
            PluginId = pluginId;
            QQ = qq;
            Title = title;
            Module = module;
            Contact = contact;
            Detail = detail;
        }

        public T1 PluginId { get; }

        public T2 QQ { get; }

        public T3 Title { get; }

        public T4 Module { get; }

        public T5 Contact { get; }

        public T6 Detail { get; }
    }
}

// Stand-in for Com.OneSignal (push notification service, not served here): keeps the device's tags in
// memory and prints each change.
using System;
using System.Collections.Generic;

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();
        readonly Dictionary<string, object> tags = new Dictionary<string, object>();

        public void SendTags(IDictionary<string, string> newTags)
        {
            foreach (var t in newTags) tags[t.Key] = t.Value;
            Console.WriteLine("push: tags " + string.Join(", ", newTags));
        }

        public void DeleteTags(IList<string> keys)
        {
            foreach (var k in keys) tags.Remove(k);
            Console.WriteLine("push: tags removidas " + string.Join(", ", keys));
        }

        public void GetTags(Action<Dictionary<string, object>> inTagsReceived) => inTagsReceived(new Dictionary<string, object>(tags));
    }
}

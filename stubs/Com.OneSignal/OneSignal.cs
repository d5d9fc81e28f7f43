// Stand-in for Com.OneSignal (push notification service, not served here): prints each change of the
// device's tags.
using System;
using System.Collections.Generic;

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public void SendTags(IDictionary<string, string> newTags) => Console.WriteLine("push: tags " + string.Join(", ", newTags));

        public void DeleteTags(IList<string> keys) => Console.WriteLine("push: tags removidas " + string.Join(", ", keys));
    }
}

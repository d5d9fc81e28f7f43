/*
 * Each property's own name is its key: the getter loads and caches the JSON on first use, the
 * setter updates both the cache and the stored JSON, and ClearAll empties both.
 */
using DorroLix.API.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DorroLix.Services
{
    /// <summary>
    /// The app's state, kept as JSON in Application.Properties so a set survives a restart; a getter hands
    /// back the same object until the next set.
    /// </summary>
    public static class Storage
    {
        /// <summary>
        /// Values already read or set, by key, so a getter deserializes at most once until
        /// ClearAll.
        /// </summary>
        static readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        static T Get<T>([CallerMemberName] string key = null)
        {
            if (!loaded.TryGetValue(key, out var value))
            {
                var properties = Application.Current.Properties;
                // A key that was never stored caches default(T), such as null for User, so later
                // gets return that without reading Properties again.
                loaded[key] = value = properties.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>((string)json) : default(T);
            }
            return (T)value;
        }

        static void Set<T>(T value, [CallerMemberName] string key = null)
        {
            loaded[key] = value;
            Application.Current.Properties[key] = JsonConvert.SerializeObject(value);
            // The save is started but not awaited, so the setter returns before the properties are
            // written out.
            Application.Current.SavePropertiesAsync();
        }

        public static User User { get => Get<User>(); set => Set(value); }
        public static Club CurrentLoggedClub { get => Get<Club>(); set => Set(value); }
        public static bool? Receber { get => Get<bool?>(); set => Set(value); }
        public static Dictionary<string, string> LoginInformation { get => Get<Dictionary<string, string>>(); set => Set(value); }
        public static List<Material> ListaMapa { get => Get<List<Material>>(); set => Set(value); }
        public static Local LocalMaterial { get => Get<Local>(); set => Set(value); }
        public static Models.AgendamentoPousada AgendamentoPousada { get => Get<Models.AgendamentoPousada>(); set => Set(value); }

        public static void ClearAll()
        {
            // The cache is cleared too, or getters would keep returning the old values.
            loaded.Clear();
            Application.Current.Properties.Clear();
            Application.Current.SavePropertiesAsync();
        }
    }
}

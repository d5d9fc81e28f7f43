/*
 * Reads and marks club notifications over HTTP. The constructor builds every URL template once
 * from App.URLBaseGeral, and each call fills one template with the stored club id followed by its
 * own arguments. The call is sent through GetJsonObjectFrom from APIBase, and readers deserialize
 * the JSON into a Notification list.
 */
using DorroLix.API.Models;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorroLix.Services.API
{
    public class NotificationAPI : APIBase
    {
        string URLBase { get; set; }
        private int clubID { get; set; }

        string get { get; set; }
        string getTitulo { get; set; }
        string setNotify { get; set; }

        public NotificationAPI(int clubID)
        {
            this.clubID = clubID;
            URLBase = App.URLBaseGeral + "notify/";
            // Placeholder order matters: {0} is the club id, then start and count, matching the
            // argument order in GetNotifications.
            get = URLBase + "{0}?start={1}&count={2}";
            getTitulo = URLBase + "{0}/{1}";
            setNotify = URLBase + "{0}/{1}/{2}";
        }

        /// <summary>
        /// With the defaults, a caller gets the first 50 notifications, starting at position 0.
        /// </summary>
        internal async Task<List<Notification>> GetNotifications(int from = 0, int count = 50)
        {
            var response = await GetJsonObjectFrom(get, clubID, from, count);
            return DeserializeTo<List<Notification>>(response);
        }

        internal async Task<List<Notification>> GetNotificationsByTitulo(string titulo)
        {
            var response = await GetJsonObjectFrom(getTitulo, clubID, titulo);
            return DeserializeTo<List<Notification>>(response);
        }

        internal async Task SetNotificationsByTitulo(string titulo, int id)
        {
            // The response is ignored. Awaiting the call still lets any exception from the request
            // reach the caller.
            await GetJsonObjectFrom(setNotify, clubID, titulo, id);
        }
    }
}

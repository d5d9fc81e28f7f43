/*
 * Login reply that extends the basic Result/Message response with the logged user's details under
 * the key UserInfo.
 */
using DorroLix.API.Models;
using Newtonsoft.Json;

namespace DorroLix.Models
{
    public class LoginResponse : BasicAPIResponse
    {
        [JsonProperty("UserInfo")]
        public Usuario UserInfo { get; set; }
    }
}

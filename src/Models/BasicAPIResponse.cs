/*
 * Common reply shape for API calls: a success flag plus a message, read from the JSON keys Result
 * and Message.
 */
using Newtonsoft.Json;

namespace DorroLix.Models
{
    public class BasicAPIResponse
    {
        [JsonProperty("Result")]
        public bool Result { get; set; }
        [JsonProperty("Message")]
        public string Message { get; set; }
    }
}

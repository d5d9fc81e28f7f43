/*
 * Data shapes for a gym activity request, with the activity, its date and the requesting user,
 * kept both as plain properties and in a nested JSON form.
 */
using DorroLix.API.Models;
using Newtonsoft.Json;
using System;

namespace DorroLix.Models
{
    public class Academia
    {
        public string Atividade { get; set; }
        public DateTime Data { get; set; }
        public User Solicitante { get; set; }

        /// <summary>
        /// Same three fields as the outer class, but each one is pinned to a JSON key with
        /// JsonProperty, so renaming a property doesn't change the wire format.
        /// </summary>
        public class AtendimentoAcademiaStatus
        {
            [JsonProperty("Atividade")]
            public string Atividade { get; set; }
            [JsonProperty("Data")]
            public DateTime Data { get; set; }
            [JsonProperty("Solicitante")]
            public User Solicitante { get; set; }
        }
    }
}

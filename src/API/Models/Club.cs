/*
 * Shapes of the club data the API returns: the club with its service contacts, addresses and
 * newsletter links, each kept as a plain list.
 */
using System.Collections.Generic;

namespace DorroLix.API.Models
{
    public class Club
    {
        /// <summary>
        /// The club-scoped API classes and the push tags take this as the club's id.
        /// </summary>
        public int Id { get; set; }
        public string ClubName { get; set; }
        public string Email { get; set; }
        public List<Atendimento> ContatosClub { get; set; }
        public List<Endereco> EnderecosClub { get; set; }
        public List<Jornal> JornaisClub { get; set; }
    }

    /// <summary>Tipo "URL" opens Text as a link; any other kind is a phone number.</summary>
    public class Atendimento
    {
        public string Tipo { get; set; }
        public string Text { get; set; }
    }

    public class Endereco
    {
        public string EnderecoCompleto { get; set; }
    }

    public class Jornal
    {
        public string link { get; set; }
    }
}

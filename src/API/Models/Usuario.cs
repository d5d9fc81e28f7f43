/*
 * Member profile data from the login response, wrapped in User for storage, with a short form that
 * holds only the título and the name.
 */
namespace DorroLix.API.Models
{
    public class Usuario
    {
        public string Nome { get; set; }
        public string Telefone1 { get; set; }
        public string Telefone2 { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string Cep { get; set; }
        public string Cidade { get; set; }
        public string Bairro { get; set; }
        public string Endereco { get; set; }
        public string Complemento { get; set; }
        public string Numero { get; set; }
        public string Estado { get; set; }
        public string Senha { get; set; }
        public string Titulo { get; set; }
        public string Cpf { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, and since all fields are strings, the copy can be
        /// edited without touching the original.
        /// </summary>
        public Usuario Clone() => (Usuario)MemberwiseClone();
    }

    public class User
    {
        public Usuario SocioInfo { get; set; }

        /// <summary>
        /// Returns this so creating and filling a User fit in one expression, as in new
        /// User().SetSocioInfo(info) at login.
        /// </summary>
        public User SetSocioInfo(Usuario socioInfo)
        {
            SocioInfo = socioInfo;
            return this;
        }
    }

    public class SocioShort
    {
        public string Titulo { get; set; }
        public string Nome { get; set; }
    }
}

/*
 * Member-account calls for one club. URL templates are built in the constructor from
 * App.URLBaseGeral plus "socio/", with the club id always in placeholder {0}. Updates post a
 * Usuario and get back a BasicAPIResponse. Lookups take a family code and return either raw text
 * or a list of short member records.
 */
using DorroLix.API.Models;
using DorroLix.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorroLix.Services.API
{
    public class Socio : APIBase
    {
        string URLBase { get; set; }

        string GetAllRelated { get; set; }
        string ResponsavelFinanceiro { get; set; }
        string Titulo { get; set; }
        string UpdateSocio { get; set; }
        string UpdateSenhaURL { get; set; }
        int ClubID { get; set; }

        public Socio(int ClubID)
        {
            this.ClubID = ClubID;

            URLBase = App.URLBaseGeral + "socio/";

            GetAllRelated = URLBase + "{0}/relatedTo/{1}";

            ResponsavelFinanceiro = URLBase + "{0}/responsavel/{1}";

            Titulo = URLBase + "{0}/titulo/{1}";

            UpdateSocio = URLBase + "{0}/update";

            // The password update goes to the "{0}/socio" path, while profile data goes to
            // "{0}/update". Both take the same Usuario body.
            UpdateSenhaURL = URLBase + "{0}/socio";
        }

        public async Task<BasicAPIResponse> UpdateSocioInfo(Usuario user)
        {
            return await PostObjectTo<BasicAPIResponse, Usuario>(UpdateSocio, user, ClubID);
        }

        public async Task<BasicAPIResponse> UpdateSenha(Usuario user)
        {
            return await PostObjectTo<BasicAPIResponse, Usuario>(UpdateSenhaURL, user, ClubID);
        }

        internal async Task<string> ResponsavelFinanceiroAsync(string cod_familiar)
        {
            // Returns the response's text form, not a typed object, so callers must parse the text
            // themselves.
            return (await GetJsonObjectFrom(ResponsavelFinanceiro, ClubID, cod_familiar)).ToString();
        }

        public async Task<List<SocioShort>> RelatedAsync(string cod_familiar)
        {
            // Every exception, whether from the network or from deserialization, is swallowed
            // here.
            try
            {
                return await GetObjectFrom<List<SocioShort>>(GetAllRelated, ClubID, cod_familiar);
            }
            catch
            {
                // A failure therefore looks the same as a family with no related members: an empty
                // list, never null.
                return new List<SocioShort>();
            }            
        }
    }
}

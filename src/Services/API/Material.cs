using DorroLix.API.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model = DorroLix.API.Models.Material;

namespace DorroLix.Services.API
{
    public class Material : APIBase
    {
        int clubID;
        string URLBase = App.URLBaseGeral + "material/";

        public Material(int clubID) { this.clubID = clubID; }

        /// <summary>The employee's name, or "" when the CPF is not an employee's.</summary>
        public async Task<string> VerificaFuncionario(string cpf) => await GetObjectFrom<string>(URLBase + "{0}/funcionario/{1}", clubID, cpf);

        public async Task<List<Model.Setor>> SetoresAsync() => await GetObjectFrom<List<Model.Setor>>(URLBase + "{0}/setores", clubID);

        public async Task<List<Local>> LocaisAsync(string cod) => await GetObjectFrom<List<Local>>(URLBase + "{0}/locais/{1}", clubID, cod);

        /// <summary>The material entry a label names, or null.</summary>
        public async Task<Model> MaterialAsync(string codigo) => await GetObjectFrom<Model>(URLBase + "{0}/etiqueta?codigo={1}", clubID, codigo);

        /// <summary>Stores the cargo map and returns the URL of its document.</summary>
        public async Task<string> PostMapaCarga(List<Model> materiais, Local local, string cpf) =>
            await PostObjectTo<string, object>(URLBase + "{0}/mapacarga", new { Materiais = materiais, Local = local, Cpf = cpf }, clubID);
    }
}

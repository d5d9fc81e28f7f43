namespace DorroLix.API.Models
{
    /// <summary>One entry (CodEntrada) of a material, as read from its label.</summary>
    public class Material
    {
        public string CodMaterial { get; set; }
        public string CodEntrada { get; set; }
        public string Descricao { get; set; }

        public class Setor
        {
            public string Cod { get; set; }
            public string Nome { get; set; }
        }
    }

    public class Local
    {
        public string Cod { get; set; }
        public string Nome { get; set; }
        public Material.Setor setor;
    }
}

/*
 * Company record holding a name, a CNPJ registration string and a numeric ANS value.
 */
namespace DorroLix.Models
{
    public class Empresa
    {
        public string Name { get; set; }
        public string CNPJ { get; set; }
        public double ANS { get; set; }
    }
}

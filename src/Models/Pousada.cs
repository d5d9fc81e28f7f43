using DorroLix.API.Models;

namespace DorroLix.Models
{
    /// <summary>
    /// Holds no data yet; guest-house data lives in other models.
    /// </summary>
    public class Pousada
    {
        public Pousada()
        {
        }
    }
}

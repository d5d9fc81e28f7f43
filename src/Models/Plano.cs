/*
 * Plan option made up of a display name and a numeric ID.
 */
namespace DorroLix.Models
{
    public class Plano
    {
        public string Name { get; set; }
        public int ID { get; set; }
    }
}

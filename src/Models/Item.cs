/*
 * Generic list entry with a string id, a display text and a longer description.
 */
namespace DorroLix.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}

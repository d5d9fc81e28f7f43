/*
 * Plain data holder pairing a numeric id with a title.
 */
namespace DorroLix.ViewModels
{
    public class Category
    {
        public int CategoryId { get; set; }
        public string CategoryTitle { get; set; }
        public Category() { }
    }
}

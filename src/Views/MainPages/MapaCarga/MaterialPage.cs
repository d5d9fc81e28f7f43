using Xamarin.Forms;

namespace DorroLix.Views.MainPages.MapaCarga
{
    public class MaterialPage : ContentPage
    {
    }
}

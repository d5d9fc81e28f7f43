using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Pousada
{
    public class EscolhaInicio : ContentPage
    {
    }
}

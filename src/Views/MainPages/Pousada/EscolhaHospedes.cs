using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Pousada
{
    public class EscolhaHospedes : ContentPage
    {
        public static Models.Pousada pousada;
    }
}

using DorroLix.ViewModels;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Mobile;

namespace DorroLix.Services
{
    /// <summary>Reads a material's label with the camera and puts the material it names on the cargo-map screen.</summary>
    public class QRManager
    {
        public async Task Scan()
        {
            var result = await new MobileBarcodeScanner().Scan();
            var screen = (Application.Current.MainPage as MasterDetailPage)?.Detail.Navigation.NavigationStack.LastOrDefault();
            if (!(screen?.BindingContext is MaterialViewModel vm))
                return;
            vm.MaterialEncontrado = result == null ? null
                : await new API.Material(Storage.CurrentLoggedClub.Id).MaterialAsync(result.Text);
        }
    }
}

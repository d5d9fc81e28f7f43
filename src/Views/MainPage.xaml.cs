using DorroLix.ViewModels;
using DorroLix.Views.MainPages;
using Xamarin.Forms;

namespace DorroLix.Views
{
    /// <summary>The side menu as master; the detail starts on the club's main image.</summary>
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
            var vm = new MasterViewModel(this);
            Master = new MainMasterMenu(vm);
            BindingContext = vm;
        }
    }
}

/*
 * Drives the side menu of a MasterDetailPage: it loads one image string into Agenda, builds
 * collapsible menu categories and swaps or pushes pages in the detail area. The constructor starts
 * LoadImagem and CarregaMenu without awaiting them, so both finish later while the view may
 * already be bound, and it registers the instance in App.MasterVM. CarregaMenu fills Categories
 * with empty groups, one per category id in DataFactory.DataItems, and HeaderSelectedCommand then
 * fills only the tapped group. The navigation methods all act through the master page kept by the
 * constructor.
 */
using DorroLix.API.Models;
using DorroLix.Models;
using DorroLix.Services;
using DorroLix.Services.API;
using Material = DorroLix.Services.API.Material;
using DorroLix.ViewModels.Data;
using DorroLix.Views;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Acr.UserDialogs;

namespace DorroLix.ViewModels
{
    public class MasterViewModel : BaseViewModel
    {
        /// <summary>
        /// Page whose Detail and IsPresented the navigation methods change; it is assigned last in
        /// the constructor, after both loads have started.
        /// </summary>
        MasterDetailPage master;
        private Task<UriImageSource> img;

        /// <summary>
        /// Holds the raw string returned by GetImagem, or an empty string when that call failed.
        /// </summary>
        private string agenda;
        public User CurrentUser => Storage.User;
        public DorroLix.API.Models.Club CurrentClub => Storage.CurrentLoggedClub;
        public string Agenda
        {
            get { return agenda; }
            set { SetProperty(ref agenda, value); }
        }
        /// <summary>
        /// Plain auto-property that raises no change notification. CarregaMenu replaces it with a
        /// fresh collection each time it runs, and each group's Key carries the Selected flag that
        /// the header command toggles.
        /// </summary>
        public ObservableCollection<Grouping<SelectCategoryViewModel, NavigationMenuItem>> Categories { get; set; }



        public DelegateCommand<Grouping<SelectCategoryViewModel, NavigationMenuItem>> HeaderSelectedCommand
        {
            get
            {
                // A new command object is built on each read of this property, and it works on
                // whatever Categories holds when it runs.
                return new DelegateCommand<Grouping<SelectCategoryViewModel, NavigationMenuItem>>((g) =>
                {
                    // Every group is emptied and every other header unselected first, so at most one
                    // category shows its items after a tap; a null group just collapses all.
                    foreach (var s in Categories)
                    {
                        s.Clear();
                        if (s != g) s.Key.Selected = false;
                    }

                    if (g == null)
                        return;

                    // The tapped group was skipped by the unselect loop, so this flips its own
                    // flag: tapping a closed header selects and fills it, and tapping the open one
                    // again unselects it and leaves it empty.
                    g.Key.Selected = !g.Key.Selected;

                    // Items are matched by CategoryId, not by Category reference, and added one at
                    // a time through the group's Add, so the bound list sees each addition.
                    if (g.Key.Selected)
                        DataFactory.DataItems.Where(i =>
                        {
                            
                            return i.Category.CategoryId == g.Key.Category.CategoryId;

                        }).ForEach(g.Add);
                    else
                        g.Clear();
                });

            }
        }

        /// <summary>
        /// Shows a loading dialog, fetches the image string through ClubAccess and stores it in
        /// Agenda. A failed fetch is reported through App.NoConnection and the method carries on
        /// with an empty string; any other exception ends in a toast with its message.
        /// </summary>
        public async void LoadImagem()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Carregando");
                ClubAccess access = new ClubAccess();
                string imagem = "";

                try
                {
                    imagem = await access.GetImagem("BARRAimgBARRAPremainPONTOjpg");
                    UserDialogs.Instance.HideLoading();
                }
                catch
                {
                    UserDialogs.Instance.HideLoading();
                    App.NoConnection();
                }


                // The stream factory decodes imagem as base64 only when the source asks for the
                // stream, so a malformed string fails at load time, not here.
                var cachedImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,

                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    RetryCount = 0,
                    RetryDelay = 250,
                    BitmapOptimizations = false,
                    Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imagem)))
                };
                Agenda = imagem;

                // The inner try has already hidden the dialog on both of its paths, so this is a
                // second hide.
                UserDialogs.Instance.HideLoading();
            }
            catch(Exception e)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Toast("Imagem Principal não encontrada " + e.Message);
            }
        }
        public static async Task<string> ImageURL()
        {
            var url = "http://www1.clubsystems.example/imagem/cliente/imagens/imgtemp.jpg";
            return url;
        }
        /// <summary>
        /// async void: Categories is set to an empty collection at once and filled only after
        /// VerificaFuncionario answers. Any failure, including a missing user or club, ends in
        /// App.NoConnection.
        /// </summary>
        public async void CarregaMenu()
        {
            
            try
            {
                Categories = new ObservableCollection<Grouping<SelectCategoryViewModel, NavigationMenuItem>>();

                var cpf = Storage.User.SocioInfo.Cpf;
                Material controller = new Material(Storage.CurrentLoggedClub.Id);
                var data = await controller.VerificaFuncionario(cpf);
                // One retry after a null answer, three seconds later.
                if(data == null)
                {
                    await Task.Delay(3000);
                    data = await controller.VerificaFuncionario(cpf);
                }
                // A non-empty answer means the CPF belongs to an employee, who also sees the
                // Funcionarios category; if the retry also returns null this call throws and lands in
                // the catch.
                if(!data.Equals(""))
                {
                    DataFactory.DataItems
                    .Select(x => new SelectCategoryViewModel
                    {
                        Category = x.Category,
                        Selected = false,
                    })
                    .GroupBy(sc => new { sc.Category.CategoryId })
                    .Select(g => g.First()).ToList()
                    .ForEach(sc =>
                    {
                        Categories.Add(new Grouping<SelectCategoryViewModel, NavigationMenuItem>(sc, new List<NavigationMenuItem>()));

                    });
                } else
                {
                    DataFactory.DataItems
                    .Select(x => new SelectCategoryViewModel
                    {
                        Category = x.Category,
                        Selected = false,
                    })
                    .GroupBy(sc => new { sc.Category.CategoryId })
                    .Select(g => g.First()).ToList()
                    .Where(x => !x.Category.CategoryId.Equals(DataFactory.Funcionarios.CategoryId))
                    .ToList()
                    .ForEach(sc =>
                    {
                        Categories.Add(new Grouping<SelectCategoryViewModel, NavigationMenuItem>(sc, new List<NavigationMenuItem>()));

                    });
                }
            }
            catch
            {
                App.NoConnection();
            }
        }

        /// <summary>
        /// Both loads are async void, so they return at their first await while the constructor
        /// continues. master is set after them, so navigation only works once construction has
        /// returned.
        /// </summary>
        public MasterViewModel(MasterDetailPage master)
        {

            LoadImagem();
            CarregaMenu();
            App.MasterVM = this;
            this.master = master;
        }

        public void NavigateStill(Type type)
        {
            // Needs a public parameterless constructor; a type that is not a Page becomes null
            // through the as cast.
            Page page = Activator.CreateInstance(type) as Page;
            NavigateStill(page);
        }

        public void NavigateStill(Page page)
        {
            // Wrapping the page in a new NavigationPage discards the previous detail stack, so
            // this starts a fresh stack instead of pushing; the menu is then closed.
            master.Detail = new NavigationPage(page);
            master.IsPresented = false;
        }

        public void NavigateModal(Type type)
        {
            Page page = Activator.CreateInstance(type) as Page;
            NavigateModal(page);
        }

        public void NavigateModal(Page page)
        {
            // Clears any parent the page still has before it is pushed.
            page.Parent = null;
            // A normal push onto the current detail stack. It is not awaited, so the menu closes
            // at once.
            master.Detail.Navigation.PushAsync(page);
            master.IsPresented = false;
        }

        public void PopModal()
        {
            // Pops the top page of the detail stack without awaiting it.
            master.Detail.Navigation.PopAsync();
        }

        public class SelectCategoryViewModel
        {
            public Category Category { get; set; }

            public bool Selected { get; set; }
        }

        /// <summary>
        /// Observable list of menu items tagged with its header Key; the same object is a group
        /// source for the view and the argument passed to HeaderSelectedCommand.
        /// </summary>
        public class Grouping<TK, T> : ObservableCollection<T>
        {
            public TK Key { get; private set; }

            public Grouping(TK key, IEnumerable<T> items)
            {
                Key = key;
                // Adds go to the inner Items list, so filling the group during construction raises
                // no CollectionChanged events.
                foreach (var item in items)
                    this.Items.Add(item);
            }
        }
    }

}

/*
 * Collects materials for a Mapa Carga: the user picks a sector and a location, scans materials,
 * then posts the list and opens the link that comes back. The material list lives in
 * Storage.ListaMapa, which other instances share, and ListaMateriais mirrors it for the view. The
 * pickers are chained: setting SetorSelecionado loads Locais through UpdateLocais, which restores
 * LocalSelecionado from Storage.LocalMaterial, and UpdateLocal writes each new location back
 * there. The three commands refuse to run until a location is chosen, and GerarMapa also needs a
 * non-empty list.
 */
using DorroLix.API.Models;
using DorroLix.Models;
using DorroLix.Services;
using DorroLix.Services.API;
using DorroLix.Views;
using System.Net.Http;
using Xamarin.Forms;
using static DorroLix.API.Models.Material;
using Newtonsoft.Json;
using Acr.UserDialogs;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace DorroLix.ViewModels
{
    public class MaterialViewModel : BaseViewModel
    {
        /// <summary>
        /// API client built in LoadInfo for the logged club. UpdateLocais and GerarMapa use it, so
        /// both depend on LoadInfo having run first.
        /// </summary>
        private

        DorroLix.Services.API.Material materialController;

        Setor setorselecionado;

        DorroLix.API.Models.Local localselecionado;

        DorroLix.API.Models.Material materialencontrado;

        System.Collections.Generic.List<DorroLix.API.Models.Material> listamateriais;

        System.Collections.Generic.List<Setor> setores;

        System.Collections.Generic.List<DorroLix.API.Models.Local> locais;
        
        public MaterialViewModel()
        {
            try
            {
                // Created once and then kept in Storage, so scanned materials survive leaving and
                // reopening this screen.
                if (Storage.ListaMapa == null)
                {
                    Storage.ListaMapa = new System.Collections.Generic.List<DorroLix.API.Models.Material>();
                }
                // async void: the constructor does not wait for the sectors to load.
                LoadInfo();
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(11)");
                App.NoConnection();
            }
        }

        public Setor SetorSelecionado
        {
            get
            {
                return setorselecionado;
            }
            set
            {
                // Each new sector reloads the locations, and UpdateLocais then restores the stored
                // location from the new list.
                SetProperty(ref setorselecionado, value, onChanged: () =>
                {
                    UpdateLocais();
                });
            }
        }

        public DorroLix.API.Models.Local LocalSelecionado
        {
            get
            {
                return localselecionado;
            }
            set
            {
                // A chosen location is saved to Storage.LocalMaterial, so a later instance can
                // preselect it.
                SetProperty(ref localselecionado, value, onChanged: () =>
                {
                    UpdateLocal();
                });
            }
        }

        public DorroLix.API.Models.Material MaterialEncontrado
        {
            get
            {
                return materialencontrado;
            }
            set
            {
                SetProperty(ref materialencontrado, value);
            }
        }

        public System.Collections.Generic.List<DorroLix.API.Models.Material> ListaMateriais
        {
            get
            {
                return listamateriais;
            }
            set
            {
                SetProperty(ref listamateriais, value);
            }
        }

        public System.Collections.Generic.List<Setor> Setores
        {
            get
            {
                return setores;
            }
            set
            {
                SetProperty(ref setores, value);
            }
        }

        public System.Collections.Generic.List<DorroLix.API.Models.Local> Locais
        {
            get
            {
                return locais;
            }
            set
            {
                SetProperty(ref locais, value);
            }
        }

        async void LoadInfo()
        {
            // ListaMateriais starts as the same list object held in Storage. Later edits hand it a
            // copy instead, so the bound property receives a different reference.
            ListaMateriais = Storage.ListaMapa;
            // Read outside the try, so a missing club throws before any dialog is shown.
            var id = Storage.CurrentLoggedClub.Id;
            materialController = new DorroLix.Services.API.Material(id);

            try
            {
                UserDialogs.Instance.ShowLoading("Carregando");
                Setores = await materialController.SetoresAsync();
                // Restores the last location once the lists are there (a picker drops a choice
                // missing from its list); the sector first, whose UpdateLocais picks the location.
                SetorSelecionado = Setores.Find(x => x.Cod == Storage.LocalMaterial?.setor?.Cod);
                UserDialogs.Instance.HideLoading();
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        }

        async void UpdateLocais()
        {
            try
            {
                // A null sector leaves Locais and LocalSelecionado as they were.
                if (SetorSelecionado != null)
                {

                    UserDialogs.Instance.ShowLoading("Carregando");
                    Locais = await materialController.LocaisAsync(SetorSelecionado.Cod);
                    // Selects the stored location only when its Cod exists under this sector.
                    // Otherwise LocalSelecionado becomes null and the commands ask the user to
                    // fill in the fields.
                    LocalSelecionado = Locais.Find(x => x.Cod == Storage.LocalMaterial?.Cod);
                    UserDialogs.Instance.HideLoading();
                }
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(11)");
                App.NoConnection();
            }
        }

        void UpdateLocal()
        {
            try
            {
                // Only a non-null choice overwrites the stored location, so clearing the picker
                // keeps the last one; the empty catch drops any error.
                if (LocalSelecionado != null)
                {
                    Storage.LocalMaterial = LocalSelecionado;
                }
            }
            catch
            {

            }
        }

        public Command GetLeitura
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // Only checks that a location is set before starting the scan; the scan
                        // result is not read here.
                        if (LocalSelecionado == null)
                        {
                            UserDialogs.Instance.Alert("Preencha todos os campos", "Aviso");
                            return;
                        }
                        await new QRManager().Scan();
                    }
                    catch
                    {
                        UserDialogs.Instance.Toast("Favor reiniciar o processo!(11)");
                        App.NoConnection();
                    }
                });
            }
        }

        /// <summary>
        /// Removes the tapped entry from the stored list, but only after the user answers "Sim" to
        /// the confirm dialog; "Não" leaves the list untouched.
        /// </summary>
        internal async void OnClick(DorroLix.API.Models.Material material)
        {
            try
            {
                var result = await UserDialogs.Instance.ConfirmAsync("Tem certeza que deseja excluir o material?", "ATENÇÃO", "Sim", "Não");
                if (result)
                {
                    var list = Storage.ListaMapa;
                    // FindIndex returns -1 when the entry is absent, which makes RemoveAt throw and
                    // shows the (13) toast; the entry is the pair CodMaterial and CodEntrada, as in AddMaterial.
                    list.RemoveAt(list.FindIndex(x => x.CodMaterial == material.CodMaterial && x.CodEntrada == material.CodEntrada));
                    // Writes the same list back to Storage, then gives the view a copy.
                    Storage.ListaMapa = list;
                    ListaMateriais = new System.Collections.Generic.List<DorroLix.API.Models.Material>(list);
                }
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(13)");
                App.NoConnection();
            }
        }

        public Command AddMaterial
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (LocalSelecionado == null)
                        {
                            UserDialogs.Instance.Alert("Preencha todos os campos", "Aviso");
                            return;
                        }
                        await new QRManager().Scan();
                        // MaterialEncontrado is read after the scan; if it is still null, the user
                        // is told the material could not be determined.
                        if (MaterialEncontrado != null)
                        {
                            var list = Storage.ListaMapa;
                            // An entry counts as a duplicate when both CodMaterial and CodEntrada
                            // match. With (5, 10) listed, scanning (5, 11) adds it, and scanning
                            // (5, 10) again only shows the alert.
                            if (list.FindAll(x => x.CodMaterial == MaterialEncontrado.CodMaterial && x.CodEntrada == MaterialEncontrado.CodEntrada).Count == 0)
                            {
                                list.Add(MaterialEncontrado);
                                Storage.ListaMapa = list;
                                ListaMateriais = new System.Collections.Generic.List<DorroLix.API.Models.Material>(list);
                            }
                            else
                            {
                                UserDialogs.Instance.Alert("Esse material já está na listagem", "Aviso");
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.Alert("Não foi possível determinar o Material", "Aviso");
                        }
                    }
                    catch
                    {
                        UserDialogs.Instance.Toast("Favor reiniciar o processo!(03)");
                        App.NoConnection();
                    }
                });
            }
        }

        public Command GerarMapa
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // The empty-list check comes before the location check, so an empty list
                        // reports its own error even when no location is chosen.
                        if (Storage.ListaMapa.Count == 0)
                        {
                            UserDialogs.Instance.Alert("Não existem materiais para gerar", "Erro");
                            return;
                        }
                        if (LocalSelecionado == null)
                        {
                            UserDialogs.Instance.Alert("Preencha todos os campos", "Aviso");
                            return;
                        }
                        try
                        {
                                UserDialogs.Instance.ShowLoading("Carregando");
                                // Sends the whole list, the chosen location and the user's CPF;
                                // the string that comes back is treated as a link to the generated
                                // map.
                                var url = await materialController.PostMapaCarga(Storage.ListaMapa, LocalSelecionado, Storage.User.SocioInfo.Cpf);
                                UserDialogs.Instance.HideLoading();
                                // The check accepts relative strings too, but new Uri without a
                                // UriKind takes only absolute ones. A relative reply therefore
                                // throws and lands in the catch below, which shows the load error
                                // alert.
                                if (System.Uri.IsWellFormedUriString(url, System.UriKind.RelativeOrAbsolute))
                                {
                                    try
                                    {
                                        Device.OpenUri(new System.Uri(url));
                                    }
                                    catch
                                    {
                                        UserDialogs.Instance.Alert("Não foi possível carregar o Mapa Carga", "ATENÇÃO", "OK");
                                    }
                                }
                                else
                                {
                                    UserDialogs.Instance.Alert("Mapa Carga não disponível para download", "ATENÇÃO", "OK");
                                }

                        }
                        catch(HttpRequestException)
                        {
                            UserDialogs.Instance.HideLoading();
                            App.NoConnection();
                        }

                        // Asked whether or not the link opened. "Sim" replaces Storage.ListaMapa
                        // with a new empty list, and "Não" keeps it for the next visit.
                        var result = await UserDialogs.Instance.ConfirmAsync("Deseja limpar a listagem do Mapa Carga?", "ATENÇÃO", "Sim", "Não");
                        if (result)
                        {
                            Storage.ListaMapa = new System.Collections.Generic.List<DorroLix.API.Models.Material>();
                        }
                        // Either answer ends by replacing the whole main page with a new MainPage,
                        // which leaves this screen.
                        Xamarin.Forms.Application.Current.MainPage = new MainPage();
                    }
                    catch
                    {
                        UserDialogs.Instance.Toast("Favor reiniciar o processo!(11)");
                        App.NoConnection();
                    }
                });
            }
        }
    }
}

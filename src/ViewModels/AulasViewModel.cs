/*
 * Drives the member class screens. It loads the logged-in member's related members for a picker,
 * fetches the classes of whichever member is picked, and lets the user pick a class, optionally
 * attach a photo and e-mail a message about it to the club. Choosing a member or a class opens the
 * next page through SetProperty callbacks. SendMail reads SelectedAula, Body and fileAnexo from
 * those earlier steps, so they must be filled before sending. A second flow builds a gym booking
 * from Agendamento, which starts on today's date, and mails it as JSON. A failed class mail falls
 * back to a mailto link for the club's address.
 */
using DorroLix.API.Models;
using DorroLix.Models;
using static DorroLix.Models.Academia;
using DorroLix.Services.API;
using DorroLix.Services;
using DorroLix.Views.MainPages.MinhasAulas;
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Net.Mail;
using Xamarin.Forms;

namespace DorroLix.ViewModels
{
    public class AulasViewModel : BaseViewModel
    {
        /// <summary>
        /// Class API client for the current club. LoadInfo assigns it before its first await, so it
        /// is set once the constructor returns, unless reading the user or club throws.
        /// </summary>
        AulasAPI controller;
        /// <summary>Picture anexo</summary>
        public MediaFile fileAnexo;
        /// <summary>For sending mail fields</summary>
        public Command AddMedia { get; set; }
        /// <summary>For sending mail fields</summary>
        public Command Send
        {
            // A fresh Command is built on every read. SendMail catches its own errors, so this
            // catch only handles what escapes that call: it shows a toast and calls
            // App.NoConnection.
            get => new Command(() =>
            {
                try
                {
                    SendMail();
                }
                catch
                {
                    UserDialogs.Instance.Toast("Favor reiniciar o processo!(07)");
                    App.NoConnection();
                }
            });
        }
        /// <summary>Main field</summary>
        public static Aula aulaSelecionada;
        /// <summary>Info Socio</summary>
        Socio controllerSocio;
        /// <summary>Socios relacionados para piker</summary>
        List<SocioShort> listaDeAfiliados;
        /// <summary>
        /// Picker source that LoadInfo fills with the members related to the logged-in member's
        /// titulo.
        /// </summary>
        public List<SocioShort> ListaDeAfiliados
        {
            get => listaDeAfiliados;
            set => SetProperty(ref listaDeAfiliados, value);
        }
        string body;
        /// <summary>For body email</summary>
        public string Body
        {
            get => body;
            set => SetProperty(ref body, value);
        }
        SocioShort selectedSocio;
        /// <summary>Socio Selecionado na lista de Piker</summary>
        public SocioShort SelectedSocio
        {
            get => selectedSocio;
            // Picking a member loads that member's classes by Titulo into Aulas behind a loading
            // dialog. An HTTP failure hides the dialog and hands off to App.NoConnection; other
            // exception types are not caught here. onChangedAfter opens the class list page
            // modally, bound to this same view model.
            set => SetProperty(ref selectedSocio,
                value,
                onChanged: async () =>
                {
                    try
                    {
                        UserDialogs.Instance.ShowLoading("Carregando");
                        Aulas = await controller.AulasAsync(SelectedSocio.Titulo);
                        UserDialogs.Instance.HideLoading();
                    }
                    catch (HttpRequestException)
                    {
                        UserDialogs.Instance.HideLoading();
                        App.NoConnection();
                    }
                },
                onChangedAfter: () =>
                {
                    App.MasterVM.NavigateModal(new AulasLista(this));
                }
                );
        }
        Aula selectedAula;
        /// <summary>Aula Selecionada na lista</summary>
        public Aula SelectedAula
        {
            get => selectedAula;
            // Picking a class replaces the app's main page with the e-mail form for this view
            // model, and any exception there is swallowed. onChangedAfter pushes the class list
            // modally.
            set => SetProperty(ref selectedAula,
                value,
                onChanged: () =>
                {
                    try
                    {
                        Application.Current.MainPage = new DorroLix.Views.MainPages.MinhasAulas.AulasEmail(this);
                    }
                    catch
                    {

                    }
                },
                onChangedAfter: () =>
                {
                    App.MasterVM.NavigateModal(new AulasLista(this));
                }
                );
        }

        List<Aula> aulas;
        /// <summary>Lista de Aulas</summary>
        public List<Aula> Aulas
        {
            get => aulas;
            set => SetProperty(ref aulas, value);
        }

        public AulasViewModel()
        {
            // LoadInfo is async void and is not awaited, so the constructor carries on while the
            // related-member list is still loading.
            LoadInfo();
            // default picker to today
            FromMiminumDate = DateTime.Now.Date;
            // The booking starts on the same date as FromMiminumDate, which is today at midnight.
            Agendamento = new Academia { Data = FromMiminumDate };

            AddMedia = new Command(async () =>
            {
                // Storage access is checked first. If it is missing, camera and storage are
                // requested together, but only the storage result decides whether the gallery
                // opens.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                    status = results[Permission.Storage];
                }

                if (status == PermissionStatus.Granted)
                {
                    // The result is assigned even when it is null, so a cancelled or failed pick
                    // clears any earlier attachment.
                    fileAnexo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small
                    });

                    if (fileAnexo != null)
                    {
                        UserDialogs.Instance.Alert("Imagem inserida com sucesso", "AVISO", "OK");
                    }
                    else
                        UserDialogs.Instance.Alert("Não foi possível inserir a Imagem", "AVISO", "OK");
                }
                else
                    UserDialogs.Instance.Toast("Permissão negada");
            });
        }

        /// <summary>
        /// Reads the logged-in member's titulo and the club id, builds both API clients for that
        /// club, then fills the picker with related members. Any failure, including a missing user
        /// or club, hides the loading dialog, calls App.NoConnection and leaves ListaDeAfiliados as
        /// it was.
        /// </summary>
        async void LoadInfo()
        {
            try
            {
                var titulo = User.SocioInfo.Titulo;
                var clubId = CurrentLoggedClub.Id;
                controller = new AulasAPI(clubId);
                controllerSocio = new Socio(clubId);
                UserDialogs.Instance.ShowLoading("Carregando");
                ListaDeAfiliados = await controllerSocio.RelatedAsync(titulo);
                UserDialogs.Instance.HideLoading();
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        }

        /// <summary>For sending mail fields</summary>
        public async void SendMail()
        {
            // Everything up to smtp.Send runs synchronously, because the only await is in the
            // catch. A missing SelectedAula, an invalid address or an SMTP error all land in that
            // catch.
            try
            {
                //CRIA CREDENCIAIS DE LOGIN NO SERVIDOR DE CORREIO
                Usuario socio = User.SocioInfo;
                var loginInfo = App.ContaEmail("sistema@mail.example");
                using var smtp = new SmtpClient
                {
                    Host = "smtp.mail.example",
                    Port = 587,
                    UseDefaultCredentials = false,
                    Credentials = loginInfo,
                    EnableSsl = true
                };
                using MailMessage message = new MailMessage();

                // Each non-empty member address is copied, which gives the member the copy that
                // the success alert mentions. If both are empty, the mail is still sent, just with
                // no copy.
                if (!string.IsNullOrEmpty(socio.Email1))
                {
                    message.CC.Add(socio.Email1);
                }
                if (!string.IsNullOrEmpty(socio.Email2))
                {
                    message.CC.Add(socio.Email2);
                }

                message.To.Add("ouvidoria@clube.example");
                message.Bcc.Add("suporte@mail.example");

                message.From = new MailAddress("sistema@mail.example");
                // For example, club name X with class Nome Natação and Turma A gives "[X] Sócio:
                // Aula Natação Turma A".
                message.Subject = $"[{CurrentLoggedClub.ClubName}] Sócio: Aula {SelectedAula.Nome} Turma {SelectedAula.Turma}";
                message.Body = Body;
                if (fileAnexo != null)
                    message.Attachments.Add(new Attachment(fileAnexo.GetStream(), System.IO.Path.GetFileName(fileAnexo.Path)));

                UserDialogs.Instance.ShowLoading("Enviando");
                smtp.Send(message);

                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Email enviado, você receberá uma cópia dele no seu email cadastrado", "OK");
                // On success the app returns to the main page by replacing MainPage outright.
                Application.Current.MainPage = new Views.MainPage();

            }
            catch (Exception ex)
            {
                // The alert is awaited so the user sees the error before the mail app opens.
                // HideLoading runs last to close the dialog that stays open when Send throws.
                await UserDialogs.Instance
                    .AlertAsync($"Houve um erro {ex.Message} no envio do email, tente por um aplicativo dedicado para {CurrentLoggedClub.Email}");
                Device.OpenUri(new Uri(FallBackMailToLink));
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>For sending mail fields</summary>
        public string FallBackMailToLink => $"mailto:{CurrentLoggedClub.Email}?Subject=" +
            Uri.EscapeDataString($"[{CurrentLoggedClub.ClubName}] Clube Exemplo Sócio:" +
            $" Aula {SelectedAula.Nome} Turma {SelectedAula.Turma}") +
            $"&Body={Uri.EscapeDataString(Body ?? "")}";

        DateTime _fromMiminumDate;
        /// <summary>For sending mail fields</summary>
        public DateTime FromMiminumDate
        {
            get => _fromMiminumDate;
            set => SetProperty(ref _fromMiminumDate, value);
        }

        /// <summary>For sending Academia</summary>
        public Command SendAgendamento
        {
            // Builds a booking record from Agendamento's activity and date, with the whole
            // logged-in User as requester. It mails the record as JSON to the club inbox and
            // copies no one.
            get => new Command(() =>
            {
                try
                {
                    AtendimentoAcademiaStatus schedule = new AtendimentoAcademiaStatus();
                    schedule.Atividade = Agendamento.Atividade;
                    schedule.Data = Agendamento.Data;
                    schedule.Solicitante = User;

                    // The loading dialog opens before the SMTP client is built, so every failure
                    // below needs to hide it, which the outer catch does.
                    UserDialogs.Instance.ShowLoading("Enviando");

                    //CRIA CREDENCIAIS DE LOGIN NO SERVIDOR DE CORREIO
                    var loginInfo = App.ContaEmail("sistema@mail.example");
                    using var smtp = new SmtpClient
                    {
                        Host = "smtp.mail.example",
                        Port = 587,
                        UseDefaultCredentials = false,
                        Credentials = loginInfo,
                        EnableSsl = true
                    };
                    using MailMessage message = new MailMessage();
                    message.To.Add("ouvidoria@clube.example");
                    message.From = new MailAddress("sistema@mail.example");
                    message.Subject = $"[{CurrentLoggedClub.ClubName}] Sócio: Academia {schedule.Atividade}";
                    message.Body = Newtonsoft.Json.JsonConvert.SerializeObject(schedule);
                    smtp.Send(message);
                    UserDialogs.Instance.HideLoading();

                    // The alert has its own try so that a failure to show it cannot skip the
                    // return to the main page.
                    try
                    {
                        UserDialogs.Instance.Alert("Enviado com sucesso", "OK");
                    }
                    catch { }
                    Application.Current.MainPage = new Views.MainPage();
                }
                catch (Exception e)
                {
                    // A failure at any step, whether building the record, serializing it or
                    // sending, ends in a toast with the exception text followed by the
                    // no-connection handler.
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Toast("Favor reiniciar o processo!(02-2) " + e.Message);
                    App.NoConnection();
                }
            });
        }

        /// <summary>
        /// Booking bound to the gym form. The constructor seeds it with today's date, and
        /// SendAgendamento reads its Atividade and Data.
        /// </summary>
        Academia agendamento;
        /// <summary>For sending email - Agendamento</summary>
        public Academia Agendamento
        {
            get => agendamento;
            set => SetProperty(ref agendamento, value);
        }
    }
}

/*
 * Logs the user in by face. Tapping the Face ID button takes a small front-camera photo and sends
 * it to the Face API for detection. The first detected face is identified in the "Students" person
 * group. The top candidate's stored user data then goes to the bound LoginViewModel as an email.
 * Failures go to the view model as a message. The constructor also shows the tracked app version.
 */
using DorroLix.ViewModels;
using Microsoft.ProjectOxford.Face;
using Plugin.Media;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Essentials = Xamarin.Essentials;
using Plugin.Media.Abstractions;

namespace DorroLix.Views.LoginPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Kept as a field so the Face ID handler reports through the same view model the page
        /// binds to.
        /// </summary>
        private LoginViewModel vm;

        public LoginPage()
        {
            InitializeComponent();

            BindingContext = vm = new LoginViewModel();

            // Records this launch in the version history before the current version is read for
            // the label.
            Essentials.VersionTracking.Track();
            var versao = Essentials.VersionTracking.CurrentVersion;

            lblNome.Text = "SGA Mobile - EXEMPLO";
            lblVersao.Text = "Versão " + versao;
        }

        async void btnFaceID_Clicked(object sender, EventArgs e)
        {
            var service = new FaceServiceClient("YOUR_FACE_API_KEY");
            var mediaOptions = new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                Directory = "Reconhecimento",
                Name = "Matricula.jpg",
                DefaultCamera = CameraDevice.Front,
                CompressionQuality = 30,
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                SaveMetaData = false
            };

            // If media initialization returns false, the tap ends with no feedback.
            if (await CrossMedia.Current.Initialize())
            {
                MediaFile file = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

                // A null file, as when the capture is cancelled, also ends the handler silently.
                if (file != null)
                {
                    try
                    {
                        using var foto = file.GetStream();
                        Microsoft.ProjectOxford.Face.Contract.Face[] faces = await service.DetectAsync(foto);
                        // An empty detection result makes this index throw, which the catch turns
                        // into a failure message.
                        var face = faces[0];

                        // Image Identification
                        string[] faceIds = new string[1];
                        faceIds[0] = face.FaceId;
                        // One face ID is sent, so r[0] is that face's result.
                        var r = await service.IdentifyAsync("Students", faceIds);
                        var res = r[0];
                        if (res.Candidates.Length > 0)
                        {
                            // Only the first candidate is used; its UserData becomes the "email"
                            // value.
                            var person = await service.GetPersonAsync("Students", res.Candidates[0].PersonId);
                            var data = new Dictionary<string, string>
                            {
                                {"email", person.UserData },
                                {"token", "app_teste" },
                                {"silent", "true" }
                            };
                            await vm.LoginSucceeded(data);
                        }
                        else
                        {
                            await vm.UIOperationFailed("Usuário não reconhecido!");
                        }
                    }
                    catch (Exception ex)
                    {
                        await vm.UIOperationFailed(ex.Message);
                    }
                }
            }
        }
    }
}

/*
 * A test page that opens the device camera when its button is pressed, plus a helper that reads a
 * whole stream into a byte array.
 */
using System.IO;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belroza.Mobile.UI.Forms.Test
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakePhoto : ContentPage
    {
        public TakePhoto()
        {
            InitializeComponent();

            // The handler is attached after InitializeComponent, because that call is what creates
            // CameraButton from the XAML.
            CameraButton.Clicked += CameraButton_Clicked;
        }

        private async void CameraButton_Clicked(object sender, System.EventArgs e)
        {
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
        }

        public byte[] GetImageStreamAsBytes(Stream input)
        {
            // The stream is copied in chunks of at most 16 KB. For example, a 40 KB stream could
            // be read as 16, 16 and 8 KB, and the next read returning 0 ends the loop.
            var buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public async Task asd()
        {
        }
    }
}

/*
 * Shows one measurement result. The wave container is kept square, with its side equal to its
 * width but capped at 800, and the Skia canvas is sized to match. Each repaint draws the
 * reverberation chart from the bound model's samples, writes the derived T60 and A values back
 * into the model and rebuilds the product suggestions. Each repaint also saves a PNG snapshot to a
 * fixed temp file. SaveImage and GetImageBytes only read that file, so a paint must have happened
 * before either is called.
 */
namespace App.Views
{
    using System;
    using System.IO;
    using global::App.Code;
    using global::App.Code.Audio;
    using global::App.Code.Extensions;
    using global::App.Code.Models;
    using global::App.Code.Providers;
    using global::App.Pages;
    using SkiaSharp.Views.Forms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ResultView : ContentView
    {
        private const string TempImageFileName = "result-wave.png";

        /// <summary>
        /// Caps the chart side: a container 1000 wide gets a height of 800, while one 600 wide gets
        /// 600.
        /// </summary>
        private const double MaxSize = 800;

        public ResultView(ResultViewModel model)
        {
            this.InitializeComponent();
            this.BindingContext = model;
        }

        public ResultViewModel Model => this.BindingContext as ResultViewModel;

        private void WaveViewContent_SizeChanged(object sender, EventArgs e)
        {
            var size = this.WaveViewContent.Width;
            this.WaveViewContent.HeightRequest = size > MaxSize ? MaxSize : size;

            // Gives the canvas a square shape whose side is the capped container height.
            this.WaveView.WidthRequest = this.WaveViewContent.HeightRequest;
            this.WaveView.HeightRequest = this.WaveViewContent.HeightRequest;
        }

        public void WaveViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var surface = e.Surface;
            var canvas = surface.Canvas;

            using (var drawer = new ReverberationChartDrawer(new ReverberationChartDrawerArgs
            {
                Canvas = canvas,
                BackgroundNoiseLevel = Model.BackgroundNoiseLevel,
                Samples = Model.RawSamples,
                ImageWidth = e.Info.Width,
                ImageHeight = e.Info.Height,
            }))
            {
                drawer.Draw();
                // The reverberation time is only known once Draw has run, so it is read here, and
                // Aist is then computed from it and the model's volume.
                Model.T60ist = drawer.ReverberationTime;
                Model.Aist = AudioMath.A(Model.Volume, Model.T60ist);
            }

            var provider = App.GetService<ProductProvider>();
            // The suggestion list is replaced on every paint, so each resize or redraw rebuilds
            // it.
            Model.ProductSuggestions = new System.Collections.ObjectModel.ObservableCollection<ProductSuggestionListItem>(provider.GetProductSuggestions(Model.Adiff));

            var tempImageFilePath = Path.Combine(Path.GetTempPath(), TempImageFileName);
            // FileMode.Create overwrites the earlier snapshot, so the temp file holds the most
            // recently painted frame.
            using (var fs = new FileStream(tempImageFilePath, FileMode.Create))
            {
                surface.Snapshot()
                    .Encode(SkiaSharp.SKEncodedImageFormat.Png, 100)
                    .SaveTo(fs);
            }
        }

        internal void SaveImage(string fileName)
        {
            var tempImageFilePath = Path.Combine(Path.GetTempPath(), TempImageFileName);
            // The snapshot is copied to the "Measurements" folder under the data path, named after
            // fileName with ".png" added.
            File.Copy(tempImageFilePath, Path.Combine(AppSettings.DataPath, "Measurements", $"{fileName}.png"));
        }

        public byte[] GetImageBytes()
        {
            var tempImageFilePath = Path.Combine(Path.GetTempPath(), TempImageFileName);

            using (var fs = File.OpenRead(tempImageFilePath))
            {
                using (var memstr = new MemoryStream())
                {
                    fs.CopyTo(memstr);
                    return memstr.ToArray();
                }
            }
        }

        public async void ProductItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not product suggestions are ignored.
            if (e.Item is ProductSuggestionListItem item)
            {
                if (item.HasDetails)
                {
                    await this.Navigation.PushAsync(new ApplianceProductContentPage(
                        new HtmlContent(item.Product.ContentFile), item.Product.Name, null));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(
                        this.GetResourceString("HintTitle"),
                        this.GetResourceString("HintMessageNoProductDetails"), "OK");
                }
            }
        }
    }
}

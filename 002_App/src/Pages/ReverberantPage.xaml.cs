/*
 * Lets the user pick an appliance type from a carousel and enter height, length and width, then
 * pushes a measurement page built from those values, or opens a modal list of measurements. The
 * carousel's size follows its container's size changes, and both button handlers share the page's
 * IsBusy flag so that repeated taps are ignored while a navigation is awaited.
 */
using System;
using App.Code.Base;
using App.Code.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReverberantPage : Code.Base.ContentPage
	{
		public ReverberantPage()
		{
			InitializeComponent();

			BindingContext = App.GetService<ReverberantPageModel>();


			// Keeps the carousel sized to its container whenever the container is laid out again.
			TypeOfUseCarouselContent.SizeChanged += TypeOfUseCarouselContent_SizeChanged;
		}

		private void TypeOfUseCarouselContent_SizeChanged(object sender, EventArgs e)
		{
			TypeOfUseCarouselContentInner.HeightRequest = TypeOfUseCarouselContent.Height;

			TypeOfUseCarousel.HeightRequest = TypeOfUseCarouselContent.Height;
			// In landscape this is half the screen width in device-independent units, for example
			// 2400 px / density 3 / 2 = 400; -1 clears the width request.
			TypeOfUseCarousel.WidthRequest = IsLandscape ? DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 2 : -1;
		}

		private void TypeOfUseCarousel_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
		{
			// Null or other item types leave the title unchanged.
			if (e.CurrentItem is ApplianceListModel applianceListModel)
			{
				TitleLabel.Text = applianceListModel.Name;
			}
		}

		private async void MeasureButton_OnClicked(object sender, EventArgs e)
		{
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			if (TypeOfUseCarousel.CurrentItem is ApplianceListModel model)
			{
				// Measurement now 
				MeasurePageModel measureModel = new MeasurePageModel
				{
					Type = model.Name,
					TypeOfUse = model.RequirementGroup,
					Height = MeasureHeight.Value,
					Length = MeasureLength.Value,
					Width = MeasureWidth.Value,
				};
				await Navigation.PushAsync(new MeasurePage(measureModel));
			}

			// Also reached when no appliance is selected, so the flag is always cleared.
			IsBusy = false;
		}

		public async void MeasuresButton_OnClicked(object sender, EventArgs e)
		{
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			await Navigation.PushModalAsync(new Code.Base.NavigationPage(new MeasurementsPage()));

			IsBusy = false;
		}
	}
}

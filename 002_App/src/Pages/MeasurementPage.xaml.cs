/*
 * Shows one measurement: each time the page appears, it rebuilds the result view from the bound
 * model's measurement and restores the scroll offset saved when it last disappeared. The request
 * button opens a popup that gets its image bytes from the result view currently shown.
 */
using App.Code.Base;
using App.Code.Models;
using App.Code.Models.Extensions;
using Rensatia.Acoustic.App.Code.Controls;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MeasurementPage : Code.Base.ContentPage
  {
    /// <summary>
    /// Saved in OnDisappearing and reapplied without animation in OnAppearing, so returning to the
    /// page keeps the reader's place; it starts at the top.
    /// </summary>
    private double currentScrollYPosition = 0;

    public MeasurementPage(MeasurementPageModel model)
    {
      InitializeComponent();
      BindingContext = model;
    }

    protected async override void OnAppearing()
    {
      base.OnAppearing();

      TitleView.TitleText = Model.Name;
      ConstructResultView();
      await ContentScrollView.ScrollToAsync(0, currentScrollYPosition, false);
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      currentScrollYPosition = ContentScrollView.ScrollY;
    }

    private void ConstructResultView()
    {
      // Clearing first leaves a single child, which RequestButton_OnClicked reads with First().
      ResultView.Children.Clear();
      ResultView.Children.Add(new Views.ResultView(new ResultViewModel().Construct(Model.Measurement)));
    }

    /// <summary>
    /// Null if BindingContext is set to anything other than a MeasurementPageModel.
    /// </summary>
    public MeasurementPageModel Model => BindingContext as MeasurementPageModel;

    private async void RequestButton_OnClicked(object sender, EventArgs e)
    {
      if (ResultView.Children.First() is Views.ResultView resultView)
      {
        var popup = new Views.RequestView(new RequestViewModel(Model.Measurement));
        // The result view's GetImageBytes is attached to the popup's GetImageBytes, so the popup
        // takes its image bytes from the displayed result.
        popup.GetImageBytes += resultView.GetImageBytes;

        await PopupNavigation.Instance.PushAsync(popup, true);
      }
    }
  }
}

/*
 * Popup page that binds to a calibration view model and saves the model's Offset into
 * UserSettings.DbOffset whenever the page disappears.
 */
using System;
using App.Code;
using App.Code.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CalibrateView : PopupPage
  {
    #region Life-cycle

    public CalibrateView(CalibrateViewModel model)
    {
      InitializeComponent();
      this.BindingContext = model;
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Runs on garbage collection, so disposal of the view model happens at an unpredictable time.
    /// </summary>
    ~CalibrateView()
    {
      (this.BindingContext as IDisposable)?.Dispose();
      this.BindingContext = null;
    }

    #endregion

    #region Private

    protected CalibrateViewModel Model => this.BindingContext as CalibrateViewModel;

    #endregion

    #region Protected

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      // Model must still be a CalibrateViewModel here.
      UserSettings.DbOffset = Model.Offset;
    }

    #endregion

    #region Events

    public async void CloseButton_Clicked(object sender, EventArgs e)
    {
      // Animated pop of the topmost popup.
      await PopupNavigation.Instance.PopAsync(true);
    }

    #endregion
  }
}

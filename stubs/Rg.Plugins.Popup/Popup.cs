// Stand-in for Rg.Plugins.Popup, which is not served here: popup pages on a stack of their own above the
// app's pages; a pushed popup gets the application as parent and Appearing, a popped one Disappearing.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// This stub does nothing here, while the plugin's Android Init sets the plugin up with the
        /// given context.
        /// </summary>
        public static void Init(object context)
        {
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            // This stub ignores a pop on an empty stack, where Rg.Plugins.Popup throws.
            if (stack.Count > 0)
            {
                var page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                page.SendDisappearing();
                page.Parent = null;
            }
            return Task.CompletedTask;
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                await PopAsync(animate);
        }
    }
}

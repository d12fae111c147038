/*
 * Disables the given buttons when constructed and re-enables them on Dispose, so a using block
 * keeps them off for its duration.
 */
using System;
using Xamarin.Forms;

namespace Rensatia.Acoustic.App.Code.Controls
{
    public class ButtonDisabler : IDisposable
    {
        private readonly Xamarin.Forms.Button[] _buttons;

        public ButtonDisabler(params Xamarin.Forms.Button[] buttons)
        {
            foreach (var button in buttons)
            {
                button.IsEnabled = false;
            }
            _buttons = buttons;
        }
        
        /// <summary>
        /// Enables every button, even one that was already disabled before construction.
        /// </summary>
        public void Dispose()
        {
            foreach (var button in _buttons)
            {
                button.IsEnabled = true;
            }
        }
    }
}

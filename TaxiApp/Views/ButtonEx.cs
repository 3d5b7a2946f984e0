/*
 * Extends Button with three bindable properties. A tap runs TapCommand with a null parameter, and
 * Icon is copied into ImageSource whenever it changes. BackgroundOpacity is written into the alpha
 * of BackgroundColor both when the opacity changes and whenever the color is set later, so the two
 * can be set in any order.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace TaxiApp.Views
{
    /// <summary>
    /// A Button that runs TapCommand when tapped, shows Icon as its image and tones its background
    /// by BackgroundOpacity.
    /// </summary>
    public class ButtonEx : Button
    {
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(ButtonEx));
        /// <summary>
        /// The string becomes an ImageSource through the implicit conversion, so it is read as a
        /// file name or a URI.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(ButtonEx),
            propertyChanged: (bindable, oldValue, newValue) => ((ButtonEx)bindable).ImageSource = newValue as string);
        public static readonly BindableProperty BackgroundOpacityProperty = BindableProperty.Create(nameof(BackgroundOpacity), typeof(double), typeof(ButtonEx), 1.0,
            propertyChanged: (bindable, oldValue, newValue) => ((ButtonEx)bindable).ApplyBackgroundOpacity());

        public ButtonEx()
        {
            Clicked += (sender, e) =>
            {
                if (TapCommand?.CanExecute(null) == true)
                {
                    TapCommand.Execute(null);
                }
            };
        }

        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Setting the color with a new alpha re-enters here once; the alpha then equals the
            // opacity, so it stops. For example, with opacity 0.5, a color set with alpha 1 is
            // rewritten with alpha 0.5, and the second pass changes nothing.
            if (propertyName == BackgroundColorProperty.PropertyName)
            {
                ApplyBackgroundOpacity();
            }
        }

        private void ApplyBackgroundOpacity()
        {
            // Color.Default is left alone, so an unset background stays unset.
            if (BackgroundColor != Color.Default && BackgroundColor.A != BackgroundOpacity)
            {
                BackgroundColor = new Color(BackgroundColor.R, BackgroundColor.G, BackgroundColor.B, BackgroundOpacity);
            }
        }
    }
}

/*
 * Extends Button with dependency properties that a template can bind to: orientation, an image URI
 * with its size and margin, header text with its font size and margin, and brushes for the hover
 * and pressed states. The class holds no logic of its own. Each CLR property only reads or writes
 * its registered dependency property, and each registered name comes from StringResolver when the
 * static fields are initialised.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Views
{
    public class IconHeaderButton : Button
    {
        /// <summary>
        /// Each registration runs once, during static initialisation. Registering the same name
        /// twice for this owner type throws, so every field needs its own name. A metadata default
        /// applies until a value is set; here it is false.
        /// </summary>
        public static readonly DependencyProperty IsHorizontalProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973136371), typeof(bool), typeof(IconHeaderButton), new PropertyMetadata((object)false));
        /// <summary>
        /// A registration without metadata uses the type's default value, so ImageSourceUri and
        /// Header start as null and ImageSize starts at 0.0.
        /// </summary>
        public static readonly DependencyProperty ImageSourceUriProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973136360), typeof(string), typeof(IconHeaderButton));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973327622), typeof(string), typeof(IconHeaderButton));
        public static readonly DependencyProperty ImageSizeProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973136331), typeof(double), typeof(IconHeaderButton));
        /// <summary>
        /// Thickness is a struct, so default(Thickness) is zero on all four sides.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973135931), typeof(Thickness), typeof(IconHeaderButton), new PropertyMetadata((object)default(Thickness)));
        /// <summary>
        /// The header font size stays at 0.0 until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty HeaderFontSizeProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973135917), typeof(double), typeof(IconHeaderButton), new PropertyMetadata((object)0d));
        public static readonly DependencyProperty HeaderMarginProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973135892), typeof(Thickness), typeof(IconHeaderButton), new PropertyMetadata((object)default(Thickness)));
        /// <summary>
        /// All four state brushes default to null, so a template must handle the case where none is
        /// set.
        /// </summary>
        public static readonly DependencyProperty BackgroundMouseOverProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973135877), typeof(SolidColorBrush), typeof(IconHeaderButton), new PropertyMetadata((object)null));
        public static readonly DependencyProperty BorderBrushMouseOverProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973135983), typeof(SolidColorBrush), typeof(IconHeaderButton), new PropertyMetadata((object)null));
        public static readonly DependencyProperty BackgroundMousePressedProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973135948), typeof(SolidColorBrush), typeof(IconHeaderButton), new PropertyMetadata((object)null));
        public static readonly DependencyProperty BorderBrushMousePressedProperty = DependencyProperty.Register(StringResolver.ResolveString(-1973136055), typeof(SolidColorBrush), typeof(IconHeaderButton), new PropertyMetadata((object)null));

        /// <summary>
        /// Keep every wrapper a plain GetValue or SetValue call. XAML and bindings set the
        /// dependency property directly and skip these accessors, so any extra logic here would not
        /// run for them.
        /// </summary>
        public bool IsHorizontal
        {
            get => (bool)this.GetValue(IsHorizontalProperty);
            set => this.SetValue(IsHorizontalProperty, (object)value);
        }

        public string ImageSourceUri
        {
            get => (string)this.GetValue(ImageSourceUriProperty);
            set => this.SetValue(ImageSourceUriProperty, (object)value);
        }

        public string Header
        {
            get => (string)this.GetValue(HeaderProperty);
            set => this.SetValue(HeaderProperty, (object)value);
        }

        /// <summary>
        /// LengthConverter lets XAML give the size with units such as "1in" or "2cm", converted to
        /// device-independent pixels; "Auto" becomes NaN.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double ImageSize
        {
            get => (double)this.GetValue(ImageSizeProperty);
            set => this.SetValue(ImageSizeProperty, (object)value);
        }

        public Thickness ImageMargin
        {
            get => (Thickness)this.GetValue(ImageMarginProperty);
            set => this.SetValue(ImageMarginProperty, (object)value);
        }

        public double HeaderFontSize
        {
            get => (double)this.GetValue(HeaderFontSizeProperty);
            set => this.SetValue(HeaderFontSizeProperty, (object)value);
        }

        public Thickness HeaderMargin
        {
            get => (Thickness)this.GetValue(HeaderMarginProperty);
            set => this.SetValue(HeaderMarginProperty, (object)value);
        }

        public SolidColorBrush BackgroundMouseOver
        {
            get => (SolidColorBrush)this.GetValue(BackgroundMouseOverProperty);
            set => this.SetValue(BackgroundMouseOverProperty, (object)value);
        }

        public SolidColorBrush BorderBrushMouseOver
        {
            get => (SolidColorBrush)this.GetValue(BorderBrushMouseOverProperty);
            set => this.SetValue(BorderBrushMouseOverProperty, (object)value);
        }

        public SolidColorBrush BackgroundMousePressed
        {
            get => (SolidColorBrush)this.GetValue(BackgroundMousePressedProperty);
            set => this.SetValue(BackgroundMousePressedProperty, (object)value);
        }

        public SolidColorBrush BorderBrushMousePressed
        {
            get => (SolidColorBrush)this.GetValue(BorderBrushMousePressedProperty);
            set => this.SetValue(BorderBrushMousePressedProperty, (object)value);
        }
    }
}

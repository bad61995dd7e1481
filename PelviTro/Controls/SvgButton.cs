/*
 * A small square button that shows an SVG icon, an optional badge and a brief flash overlay, built
 * on CommandFrame. The constructor stacks a flash BoxView, an SvgIcon and a Badge in one grid
 * cell. It sets the button itself as their binding context and binds their properties by name to
 * the button's own bindable properties, so setting IconFill or BadgeText on the button flows to
 * the child views. Checked chooses between CheckedImage and UnCheckedImage, both when Checked
 * changes and when the button gets a parent. The inner icon is made non-clickable, so taps reach
 * the frame rather than the icon.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    /// <summary>
    /// The padding, margin, shadow and size settings in the constructor are members inherited from
    /// CommandFrame, set so the frame wraps the 24x24 icon with no extra space.
    /// </summary>
    public class SvgButton : CommandFrame
    {
        /// <summary>
        /// Inner icon whose Source is switched between CheckedImage and UnCheckedImage; it does not
        /// handle taps itself.
        /// </summary>
        private readonly SvgIcon svgImage;
        private readonly Grid grid;
        /// <summary>
        /// Overlay badge drawn above the icon; every visual property of it is driven by the
        /// button's Badge* properties through bindings.
        /// </summary>
        private readonly Badge badge;
        /// <summary>
        /// Flash layer behind the icon; it stays at opacity 0 except during PlayAnimation.
        /// </summary>
        private readonly BoxView wave;

        public SvgButton()
        {
            PlayStandardAnimation = false;
            Padding = 0;
            Margin = 0;
            HasShadow = false;

            // Matches the 24x24 request made on the inner icon, and WaveCornerRadius defaults to
            // 24, the same as this side length.
            HeightRequest = 24;
            WidthRequest = 24;

            // Both properties default to false in their BindableProperty definitions, so the
            // constructor turns them on explicitly.
            Enabled = true;
            Animate = true;

            // IsClickable false makes SvgIcon's change callback set InputTransparent to true, so
            // touches pass through to this frame instead of firing the icon's own gesture
            // recognizer. InputTransparent is also set directly. BindingContext = this lets the
            // string paths below resolve against this button.
            svgImage = new SvgIcon()
            {
                IsClickable = false,
                InputTransparent = true,
                HeightRequest = 24,
                WidthRequest = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = 0,
                BackgroundColor = Color.Transparent,
                BindingContext = this,
            };
            // The paths are plain strings resolved against this button at run time, so renaming
            // one of the matching properties breaks the binding without a compile error.
            svgImage.SetBinding(CachedImage.AspectProperty, "SvgImageAspect");
            svgImage.SetBinding(SvgIcon.IconFillProperty, "IconFill");
            svgImage.SetBinding(SvgIcon.IconStrokeProperty, "IconStroke");
            
            badge = new Badge()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,

                TranslationX = 10,
                TranslationY = -10,
                BindingContext = this,
            };
            // Each path names a Badge* property of this button, so callers control the badge
            // entirely through the button.
            badge.SetBinding(Badge.TextProperty, "BadgeText");
            badge.SetBinding(Badge.TextColorProperty, "BadgeTextColor");
            badge.SetBinding(Badge.BadgeColorProperty, "BadgeColor");
            badge.SetBinding(Badge.IsVisibleProperty, "BadgeIsVisible");
            badge.SetBinding(Badge.TranslationXProperty, "BadgeTranslationX");
            badge.SetBinding(Badge.TranslationYProperty, "BadgeTranslationY");

            // Starts fully transparent and only becomes visible while PlayAnimation raises its
            // opacity.
            wave = new BoxView
            {
                Opacity = 0,
                BindingContext = this,
            };

            // TapAnimationColor defaults to black, so by default the flash peaks as a black layer
            // at 12% opacity.
            wave.SetBinding(BoxView.BackgroundColorProperty, "TapAnimationColor");
            wave.SetBinding(BoxView.CornerRadiusProperty, "WaveCornerRadius");
            
            grid = new Grid()
            {
                Margin = 0,
                Padding = 0,
                BackgroundColor = Color.Transparent,
            };

            // All three children share cell 0,0 and later children draw on top, so this order puts
            // the wave at the back, the icon in the middle and the badge in front; adding the wave
            // last would cover the icon during the flash.
            grid.Children.Add(wave, 0, 0);
            grid.Children.Add(svgImage, 0, 0);
            grid.Children.Add(badge, 0, 0);

            Content = grid;
        }

        /// <summary>
        /// Fades the wave layer up to 0.12 opacity over 125 ms, then sets it straight back to 0
        /// instead of fading out, which gives a short flash.
        /// </summary>
        protected override async Task PlayAnimation()
        {
            await wave.FadeTo(0.12, 125);
            wave.Opacity = 0;
        }

        /// <summary>
        /// Checked is the only property here with a change callback. Changing CheckedImage or
        /// UnCheckedImage alone does not update the shown icon until Checked changes or the button
        /// is attached to a parent again.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(SvgButton), default(bool),
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnCheckedChanged);

        public static readonly BindableProperty AnimateProperty =
            BindableProperty.Create(nameof(Animate), typeof(bool), typeof(SvgButton), default(bool),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty EnabledProperty =
            BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(SvgButton), default(bool),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CheckedImageProperty =
            BindableProperty.Create(nameof(CheckedImage), typeof(ImageSource), typeof(SvgButton), null,
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty UnCheckedImageProperty =
            BindableProperty.Create(nameof(UnCheckedImage), typeof(ImageSource), typeof(SvgButton), null,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The AspectFit default keeps the whole SVG inside the 24x24 box; the value reaches the
        /// icon's Aspect through the binding in the constructor.
        /// </summary>
        public static readonly BindableProperty SvgImageAspectProperty =
            BindableProperty.Create(nameof(SvgImageAspect), typeof(Aspect), typeof(SvgButton), Aspect.AspectFit,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Forwarded to the inner SvgIcon, whose own change callback rewrites the SVG's colors and
        /// reloads the image.
        /// </summary>
        public static readonly BindableProperty IconFillProperty =
            BindableProperty.Create(nameof(IconFill), typeof(Color), typeof(SvgButton), default(Color),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty IconStrokeProperty =
            BindableProperty.Create(nameof(IconStroke), typeof(Color), typeof(SvgButton), default(Color),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty TapAnimationColorProperty =
            BindableProperty.Create(nameof(TapAnimationColor), typeof(Color), typeof(SvgButton), Color.Black,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Bound to the wave BoxView's CornerRadius; the 24.0 default equals the button's default
        /// side length.
        /// </summary>
        public static readonly BindableProperty WaveCornerRadiusProperty =
            BindableProperty.Create(nameof(WaveCornerRadius), typeof(double), typeof(SvgButton), 24.0,
                defaultBindingMode: BindingMode.TwoWay);
        
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(SvgButton), default(string),
                defaultBindingMode: BindingMode.TwoWay);
        
         public static readonly BindableProperty BadgeIsVisibleProperty =
            BindableProperty.Create(nameof(BadgeIsVisible), typeof(bool), typeof(SvgButton), default(bool),
                defaultBindingMode: BindingMode.TwoWay);
        
         /// <summary>
         /// Bound to the badge's TranslationX and TranslationY, so these offset the badge from the
         /// centered position it gets in the grid.
         /// </summary>
         public static readonly BindableProperty BadgeTranslationXProperty =
            BindableProperty.Create(nameof(BadgeTranslationX), typeof(double), typeof(SvgButton), default(double),
                defaultBindingMode: BindingMode.TwoWay);
         
         public static readonly BindableProperty BadgeTranslationYProperty =
            BindableProperty.Create(nameof(BadgeTranslationY), typeof(double), typeof(SvgButton), default(double),
                defaultBindingMode: BindingMode.TwoWay);
         
        public static readonly BindableProperty PlayTapAnimationProperty =
            BindableProperty.Create(nameof(PlayTapAnimation), typeof(bool), typeof(SvgButton), false,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Badges show white text on red unless these are overridden.
        /// </summary>
        public static readonly BindableProperty BadgeTextColorProperty =
            BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(SvgButton), Color.White,
                defaultBindingMode: BindingMode.TwoWay);
        
        public static readonly BindableProperty BadgeColorProperty =
            BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(SvgButton), Color.Red,
                defaultBindingMode: BindingMode.TwoWay);

        public double WaveCornerRadius
        {
            get => (double)GetValue(WaveCornerRadiusProperty);
            set => SetValue(WaveCornerRadiusProperty, value);
        }

        public Color BadgeColor
        {
            get => (Color)GetValue(BadgeColorProperty);
            set => SetValue(BadgeColorProperty, value);
        }
        
        public Color BadgeTextColor
        {
            get => (Color)GetValue(BadgeTextColorProperty);
            set => SetValue(BadgeTextColorProperty, value);
        }

        public Color TapAnimationColor
        {
            get => (Color)GetValue(TapAnimationColorProperty);
            set => SetValue(TapAnimationColorProperty, value);
        }
        
        public Color IconStroke
        {
            get => (Color)GetValue(IconStrokeProperty);
            set => SetValue(IconStrokeProperty, value);
        }

        public Color IconFill
        {
            get => (Color)GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }
        
        public bool PlayTapAnimation
        {
            get => (bool)GetValue(PlayTapAnimationProperty);
            set => SetValue(PlayTapAnimationProperty, value);
        }

        public double BadgeTranslationY
        {
            get => (double)GetValue(BadgeTranslationYProperty);
            set => SetValue(BadgeTranslationYProperty, value);
        }
        public double BadgeTranslationX
        {
            get => (double)GetValue(BadgeTranslationXProperty);
            set => SetValue(BadgeTranslationXProperty, value);
        }
        public bool BadgeIsVisible
        {
            get => (bool)GetValue(BadgeIsVisibleProperty);
            set => SetValue(BadgeIsVisibleProperty, value);
        }
        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        /// <summary>
        /// Runs only when Checked actually changes value: true picks CheckedImage and false picks
        /// UnCheckedImage. For example, switching Checked from false to true while CheckedImage is
        /// null leaves the icon without a source.
        /// </summary>
        private static void OnCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var svgButton = (SvgButton)bindable;
            svgButton.svgImage.Source = (bool)newValue ? svgButton.CheckedImage : svgButton.UnCheckedImage;
        }

        public Aspect SvgImageAspect
        {
            get => (Aspect)GetValue(SvgImageAspectProperty);
            set => SetValue(SvgImageAspectProperty, value);
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        public ImageSource CheckedImage
        {
            get => (ImageSource)GetValue(CheckedImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public ImageSource UnCheckedImage
        {
            get => (ImageSource)GetValue(UnCheckedImageProperty);
            set => SetValue(UnCheckedImageProperty, value);
        }

        /// <summary>
        /// Reports the inner icon's loading state, so callers can tell whether the current SVG is
        /// still loading.
        /// </summary>
        public bool IsLoading => svgImage.IsLoading;

        public System.Windows.Input.ICommand ToggleCommand { get; protected set; }

        /// <summary>
        /// The Checked callback never fires while Checked keeps its default false, and images
        /// assigned after Checked do not trigger it either. Resolving the source here, when the
        /// button gets a parent, shows the right image in both cases.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            svgImage.Source = Checked ? CheckedImage : UnCheckedImage;
            Content = grid;
        }
    }
}

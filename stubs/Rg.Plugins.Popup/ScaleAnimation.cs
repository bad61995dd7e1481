// Stand-in for the Rg.Plugins.Popup package: the open and close animation settings of a popup.
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Empty in this stub; the library's interface declares the methods that prepare and play a
    /// popup's appearing and disappearing animation.
    /// </summary>
    public interface IPopupAnimation
    {
    }

    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center
    }
}

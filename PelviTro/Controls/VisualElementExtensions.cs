/*
 * Animation helpers for any visual element: a colour tween built on Animate and a
 * TaskCompletionSource, a decaying horizontal shake, and a quick opacity dip.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public static class VisualElementExtensions
    {
        public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
        {
            // Each channel moves linearly in t, and the easing shapes how t advances; halfway from
            // black to white, every RGB channel is 0.5. Only the callback receives the colours, so
            // the element changes only if the callback applies them.
            return ColorAnimation(self, "ColorTo", t =>
                Color.FromRgba(
                        fromColor.R + t * (toColor.R - fromColor.R),
                        fromColor.G + t * (toColor.G - fromColor.G),
                        fromColor.B + t * (toColor.B - fromColor.B),
                        fromColor.A + t * (toColor.A - fromColor.A)), callback, length, easing);
        }

        static Task<bool> ColorAnimation(VisualElement element, string name, Func<double, Color> transform, Action<Color> callback, uint length, Easing easing)
        {
            easing = easing ?? Easing.Linear;
            var taskCompletionSource = new TaskCompletionSource<bool>();

            // Steps every 16 ms across length ms; the returned task completes with the flag that
            // Animate passes to its finished callback.
            element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
            return taskCompletionSource.Task;
        }

        public static async Task Shake(this VisualElement self, double maxTranslation = 15, uint length = 250)
        {
            // Seven moves share this step time. For length 250, each move lasts 41 ms after
            // integer division; the offsets shrink to 15, 7.5 and 5, and the element then returns
            // to where it started.
            uint timeout = length / 6;
            var startX = self.TranslationX;
            var startY = self.TranslationY;

            for (int i = 1; i <= 3; i++)
            {
                var translation = maxTranslation / i;
                await self.TranslateTo(startX - translation, startY, timeout);
                await self.TranslateTo(startX + translation, startY, timeout);
            }

            await self.TranslateTo(startX, startY, timeout);
        }

        /// <summary>
        /// Dims opacity by 0.15 for 60 ms then restores it.
        /// </summary>
        public static async Task TapAnimation(this VisualElement self)
        {
            var oldOpacity = self.Opacity;

            await self.FadeTo(oldOpacity - 0.15, 60, Easing.Linear);
            await self.FadeTo(oldOpacity, 60, Easing.Linear);
        }
    }
}

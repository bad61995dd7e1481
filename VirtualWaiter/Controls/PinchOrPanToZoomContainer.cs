using System;
using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Lets the user zoom its content about its centre with a pinch (1x to 4x) and move the
    /// zoomed content with a pan, kept inside the container's bounds.
    /// </summary>
    public class PinchOrPanToZoomContainer : ContentView
    {
        double startScale = 1;
        double startX, startY;

        public PinchOrPanToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
                return;

            switch (e.Status)
            {
                case GestureStatus.Started:
                    startScale = Content.Scale;
                    break;
                case GestureStatus.Running:
                    Content.Scale = Math.Max(1, Math.Min(4, startScale * e.Scale));
                    break;
                case GestureStatus.Completed:
                    if (Content.Scale <= 1)
                        Content.TranslationX = Content.TranslationY = 0;
                    break;
            }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Content == null || Content.Scale <= 1)
                return;

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    startX = Content.TranslationX;
                    startY = Content.TranslationY;
                    break;
                case GestureStatus.Running:
                    // The content may move by at most the part that the zoom pushes past the edges.
                    double maxX = Content.Width * (Content.Scale - 1) / 2;
                    double maxY = Content.Height * (Content.Scale - 1) / 2;
                    Content.TranslationX = Math.Max(-maxX, Math.Min(maxX, startX + e.TotalX));
                    Content.TranslationY = Math.Max(-maxY, Math.Min(maxY, startY + e.TotalY));
                    break;
            }
        }
    }
}

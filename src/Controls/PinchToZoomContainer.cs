/*
 * Lets a pinch scale the wrapped content, starting each gesture from the content's current scale.
 */
using System;
using Xamarin.Forms;

namespace SelneRix
{
    public class PinchToZoomContainer : ContentView
    {
        double startScale = 1;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // The new scale is startScale times e.Scale, floored at 1; from 2, a factor of 0.4
                // gives 1 rather than 0.8.
                Content.Scale = Math.Max(1, startScale * e.Scale);
            }
        }
    }
}

/*
 * Builds a framed, tappable label for one contact value. On tap, it hands that value to the
 * platform as a phone call, an e-mail or a map location, chosen by the type given at construction.
 * The constructor stores every argument as-is in read-only fields, and they are used only when
 * Open runs. Open returns early on success or for an unknown type. Every other path, including a
 * thrown exception, falls through to the error alert.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VirtualWaiter.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Contact row of the restaurant info page showing value. A tap calls the number (PHONE),
    /// writes an e-mail (MAIL) or opens the map at latitude/longitude named after header
    /// (NAVIGATION). When that cannot be done, the error alert from the constructor is shown.
    /// </summary>
    public class RestaurantInfoSwipeView : ContentView
    {
        readonly RestaurantSwipeViewType type;
        readonly string value, errorTitle, errorMsg, okText, header, longitude, latitude;

        public RestaurantInfoSwipeView(RestaurantSwipeViewType type, string value, string errorTitle, string errorMsg, string okText, string header, string longitude, string latitude)
        {
            this.type = type;
            this.value = value;
            this.errorTitle = errorTitle;
            this.errorMsg = errorMsg;
            this.okText = okText;
            this.header = header;
            this.longitude = longitude;
            this.latitude = latitude;

            var frame = new Frame
            {
                HasShadow = true,
                Padding = new Thickness(0),
                Margin = new Thickness(16, 0, 16, 0),
                Content = new Label
                {
                    Text = value,
                    Margin = new Thickness(16, 8),
                    LineHeight = 1.5
                }
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) => await Open();
            frame.GestureRecognizers.Add(tap);
            Content = frame;
        }

        async Task Open()
        {
            try
            {
                switch (type)
                {
                    case RestaurantSwipeViewType.PHONE:
                        // Spaces, dashes and brackets are dropped, so "(+48) 123 456 789" dials
                        // "+48123456789".
                        var number = new string((value ?? "").Where(c => char.IsDigit(c) || c == '+').ToArray());
                        // A value with no digits, such as an empty one or a lone "+", dials
                        // nothing and ends at the error alert.
                        if (number.Any(char.IsDigit))
                        {
                            Device.OpenUri(new Uri("tel:" + number));
                            return;
                        }
                        break;
                    case RestaurantSwipeViewType.MAIL:
                        // A null value makes Trim throw, and the catch below turns that into the
                        // error alert.
                        Device.OpenUri(new Uri("mailto:" + value.Trim()));
                        return;
                    case RestaurantSwipeViewType.NAVIGATION:
                        // Both coordinates are parsed with the invariant culture, so "52.23" is
                        // read with a dot whatever the phone's language. If either one fails to
                        // parse, the alert is shown.
                        if (double.TryParse(latitude, NumberStyles.Any, CultureInfo.InvariantCulture, out double lat) && double.TryParse(longitude, NumberStyles.Any, CultureInfo.InvariantCulture, out double lng))
                        {
                            await Map.OpenAsync(lat, lng, new MapLaunchOptions { Name = header, NavigationMode = NavigationMode.None });
                            return;
                        }
                        break;
                    // An unknown type does nothing and shows no alert.
                    default:
                        return;
                }
            }
            catch (Exception)
            {
            }
            // Reached only when the chosen action could not be done or threw.
            await Application.Current.MainPage.DisplayAlert(errorTitle, errorMsg, okText);
        }
    }
}

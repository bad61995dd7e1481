/*
 * Carries the placemark and display name of a location chosen from search results.
 */
using System;
using Xamarin.Essentials;

namespace VirtualWaiter.ViewModels
{
    public class SearchedLocationEventArgs : EventArgs
    {
        public Placemark Placemark { get; set; }
        public string Name { get; set; }
    }
}

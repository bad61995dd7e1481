/*
 * Data holder for general information such as opening hours, delivery cost, contacts and location.
 */
using System.Collections.ObjectModel;

namespace VirtualWaiter.Models
{
    public class InfoModel
    {
        public string OpeningHours { get; set; }
        public string DeliveryCost { get; set; }
        public string LegalInformation { get; set; }
        public string Header { get; set; }
        /// <summary>
        /// Coordinates are strings, so any numeric use must parse them first.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string ImageSource { get; set; }
        public string Contact { get; set; }
        public ObservableCollection<string> PhoneNumbers { get; set; }
        public ObservableCollection<string> Emails { get; set; }
    }
}

/*
 * Data holder for an address record: every field except Id is a string, including postcode,
 * building number, floor and phone number, so no format is enforced.
 */
namespace VirtualWaiter.Models
{
    public class AddressModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Nip { get; set; }
        public string Surname { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
        public string Street { get; set; }
        public string BuildingNumber { get; set; }
        public string Floor { get; set; }
        public string PhoneNumber { get; set; }
        public string LabelText { get; set; }
    }
}

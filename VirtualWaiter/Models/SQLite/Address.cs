using SQLite;

namespace VirtualWaiter.Models.SQLite
{
    /// <summary>
    /// A user's address row on the device, owned by the server user id in UserId.
    /// </summary>
    public class Address
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public long UserId { get; set; }
    }
}

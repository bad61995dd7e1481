using SQLite;

namespace VirtualWaiter.Models.SQLite
{
    /// <summary>
    /// The signed-in or guest user kept on the device; UserId is the server's id, ID the row key.
    /// </summary>
    public class User
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public long UserId { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool IsGuest { get; set; }
        public string AccessToken { get; set; }
    }
}

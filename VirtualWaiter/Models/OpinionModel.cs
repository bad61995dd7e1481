namespace VirtualWaiter.Models
{
    /// <summary>
    /// A customer opinion with its author.
    /// </summary>
    public class OpinionModel
    {
        public string UserName { get; set; }
        public string Description { get; set; }
    }
}

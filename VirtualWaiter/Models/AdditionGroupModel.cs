/*
 * Plain data holder for a named, identified group of addition items.
 */
using System.Collections.Generic;

namespace VirtualWaiter.Models
{
    public class AdditionGroupModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public List<AdditionModel> Items { get; set; }
    }
}

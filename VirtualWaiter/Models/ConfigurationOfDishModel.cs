/*
 * Data holder pairing a configuration name with its list of positions.
 */
using System.Collections.Generic;

namespace VirtualWaiter.Models
{
    public class ConfigurationOfDishModel
    {
        public string NameOfConfiguration { get; set; }
        public List<PositionModel> ListOfPositions { get; set; }
    }
}

/*
 * An empty view model: a parameterless constructor and no members.
 */
using VirtualWaiter.Helpers;

namespace VirtualWaiter.ViewModels
{
    public class UserGiftsViewModel
    {
        public UserGiftsViewModel()
        {
        }
    }
}

/*
 * Empty view model with only a parameterless constructor besides BaseViewModel's members.
 */
namespace VirtualWaiter.ViewModels
{
    public class TestViewModel : BaseViewModel
    {
        public TestViewModel()
        {
        }
    }
}

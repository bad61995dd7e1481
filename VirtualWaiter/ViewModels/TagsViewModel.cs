/*
 * Bindable tag with a title and a selection flag; both properties store their values through the
 * base class's Set helper.
 */
using VirtualWaiter.Models;

namespace VirtualWaiter.ViewModels
{
    public class TagsViewModel : ObservableObject
    {
        string _title;
        bool _isSelected;

        public TagsViewModel(string title)
        {
            Title = title;
        }

        public string Title
        {
            get => _title;
            set => Set(ref _title, value);
        }
        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }
    }
}

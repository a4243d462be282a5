/*
 * Holds one selectable item with no behavior: its id, display text, an optional extra object,
 * extra display text and a group name.
 */
namespace Mobile.Extensions.Android.Models
{
    public class DropDownItem
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public object ExtraData { get; set; }
        public string ExtraDisplayData { get; set; }
        public string Group { get; set; }
    }
}

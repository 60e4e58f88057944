/*
 * Pairs a display title with the MenuItemType value that identifies each home menu entry.
 */
namespace JalneVia.Models
{
    public enum MenuItemType
    {
        Browse,
        About,
        Store,
        ChangeLan,
        Init,
        Token,
        Game_Selector
    }
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}

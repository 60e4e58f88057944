/*
 * Card data for views: color, game, text and a title string.
 */
using JalneVia.Enums;

namespace JalneVia.ViewModels.Card
{
    public class CardViewModel
    {
        public CardColor Color { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public CardGame Game { get; set; }
    }
}

/*
 * One card as the server sends it: its game, type, color and text.
 */
using JalneVia.Enums;

namespace JalneVia.Entities
{
    public class Card
    {
        public CardColor Color { get; set; }

        public CardType CardType { get; set; }

        public string Text { get; set; }

        public CardGame CardGame { get; set; }
    }
}

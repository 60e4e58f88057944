namespace JalneVia.Enums
{
    // its value names the card's image color_N
    public enum CardColor
    {
        Green = 1,
        Blue = 2,
        Red = 3,
        Black = 4
    }
}

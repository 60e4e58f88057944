namespace JalneVia.Enums
{
    // the game of a card: its value names game_N
    public enum CardGame
    {
        Erotic = 1,
        Strip = 2,
        Truth = 3,
        Never_in_my_life = 4,
        Alrelin_Game = 5
    }
}

namespace JalneVia.Enums
{
    // its value goes to the server
    public enum Product
    {
        None,
        Unlock,
        Alrelin_Erotic,
        Alrelin_Strip,
        Alrelin_Truth,
        Alrelin_Never_in_my_life,
        Alrelin_Game
    }
}

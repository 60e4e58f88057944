namespace JalneVia.Enums
{
    // its value goes to the server
    public enum Language
    {
        ES,
        FR,
        DE,
        IT,
        UK,
        US
    }
}

namespace JalneVia.Enums
{
    // its value names the card's title card_type_N
    public enum CardType
    {
        Accion = 1,
        Coincidir = 2,
        Erotico = 3,
        Juego = 4,
        Norma = 5,
        ParaTi = 6,
        Prenda = 7,
        QueHariaYo = 8,
        Senala = 9,
        Verdad = 10,
        YoNunca = 11
    }
}

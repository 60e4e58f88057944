/*
 * An empty class: it holds no state and no behaviour.
 */
namespace JalneVia.ViewModels.Cards
{
    public class CardsViewModel
    {
    }
}

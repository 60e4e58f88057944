/*
 * The outcome of a reply; an unset value is 0, which matches neither member.
 */
namespace JalneVia.Enums
{
    public enum TransactionStatusType
    {
        Success = 1,
        Error = 2
    }
}

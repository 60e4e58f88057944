/*
 * A reply that pairs a transaction status with a list of cards.
 */
using System.Collections.Generic;
using JalneVia.Enums;

namespace JalneVia.Entities
{
    public class GetCardsResponse
    {
        public TransactionStatusType TransactionStatus { get; set; }

        public List<Card> Cards { get; set; }
    }
}

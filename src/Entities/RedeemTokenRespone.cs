/*
 * A reply that pairs a transaction status with a list of game numbers.
 */
using System.Collections.Generic;
using JalneVia.Enums;

namespace JalneVia.Entities
{
    public class RedeemTokenRespone
    {
        public TransactionStatusType TransactionStatus { get; set; }

        public List<int> Games { get; set; }
    }
}

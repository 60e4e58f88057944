/*
 * A server reply that carries a list of game numbers.
 */
using System.Collections.Generic;

namespace JalneVia.Entities
{
    public class GetUserResponse
    {
        public List<int> Games { get; set; }
    }
}

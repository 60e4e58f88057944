/*
 * Holds the API base address, the available game ids and the user-info endpoints.
 */
namespace JalneVia.Models
{
    public class AppSettings
    {
        public string ApiEndpoint { get; set; }

        public string AvailGamesId { get; set; }

        public string GoogleUserInfoEndpoint { get; set; }

        public string FacebookUserInfoEndpoint { get; set; }
    }

}

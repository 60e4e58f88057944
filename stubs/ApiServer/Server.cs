// Stand-in for the game's server (GetUser, GetCards, GetTrialCards, RedeemToken, BuyProduct, called as ApiManager
// calls them) and for the Google and Facebook sign-in services, on this machine. Its cards and gift codes are in
// data.json beside it; its users live as long as it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace JalneVia.ApiServer
{
    public class Server : IDisposable
    {
        const int Success = 1, Error = 2;

        class Data
        {
            public string[] Languages { get; set; }
            public Dictionary<string, int[]> Codes { get; set; }
            public List<CardData> Cards { get; set; }
        }

        class CardData
        {
            public int Game { get; set; }
            public int Type { get; set; }
            public int Color { get; set; }
            public bool Trial { get; set; }
            public Dictionary<string, string> Text { get; set; }
        }

        readonly HttpListener _listener = new HttpListener();
        readonly Data _data;
        readonly Dictionary<string, SortedSet<int>> _users = new Dictionary<string, SortedSet<int>>();
        readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();

        public Server(string prefix)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            _data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), options);
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://localhost:5380/";
            using (new Server(prefix))
            {
                Console.WriteLine("Listening on " + prefix + " (Ctrl+C stops)");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => _listener.Close();

        void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                lock (_users)
                    Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var user = query["externalID"];
            object answer;
            switch (path)
            {
                case "api/GetUser":
                    answer = new { TransactionStatus = Success, Games = Games(user) };
                    break;
                case "api/GetCards":
                    // every game's cards: the app caches them for all users and picks the chosen games itself
                    answer = new { TransactionStatus = Success, Cards = Cards(c => true, int.Parse(query["language"])) };
                    break;
                case "api/GetTrialCards":
                    answer = new { TransactionStatus = Success, Cards = Cards(c => c.Trial, int.Parse(query["language"])) };
                    break;
                case "api/RedeemToken":
                    var known = _data.Codes.TryGetValue(query["token"] ?? "", out var codeGames);
                    if (known)
                        Games(user).UnionWith(codeGames);
                    answer = new { TransactionStatus = known ? Success : Error, Games = Games(user) };
                    break;
                case "api/BuyProduct":
                    // Product: 1 unlocks all five games; 2 to 6 unlock game 1 to 5
                    var product = int.Parse(query["product"]);
                    var bought = product == 1 ? Enumerable.Range(1, 5) : product >= 2 && product <= 6 ? new[] { product - 1 } : null;
                    if (bought != null)
                        Games(user).UnionWith(bought);
                    answer = new { TransactionStatus = bought != null ? Success : Error, Games = Games(user) };
                    break;
                // Any account named in the query gets a token at once, with no authorization code,
                // client secret or consent, unlike the real Google and Facebook token endpoints.
                // Its tokens also never expire, while real access tokens do.
                case "google/token":
                case "facebook/token":
                    // What the sign-in screen would hand the app for this account
                    var token = Guid.NewGuid().ToString("N");
                    _tokens[token] = query["account"];
                    answer = new { access_token = token, token_type = "Bearer" };
                    break;
                case "google/userinfo":
                case "facebook/me":
                    var header = context.Request.Headers["Authorization"];
                    var accessToken = path == "facebook/me" ? query["access_token"] : header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
                    if (accessToken == null || !_tokens.TryGetValue(accessToken, out var account))
                    {
                        Send(context, 401, new { error = "invalid_token" });
                        return;
                    }
                    // Only the e-mail comes back, whereas Google's userinfo and Facebook's /me
                    // also carry the account's id.
                    answer = new { email = account };
                    break;
                default:
                    Send(context, 404, new { error = "not found" });
                    return;
            }
            Send(context, 200, answer);
        }

        SortedSet<int> Games(string user)
        {
            if (!_users.TryGetValue(user ?? "", out var games))
                _users[user ?? ""] = games = new SortedSet<int>();
            return games;
        }

        IEnumerable<object> Cards(Func<CardData, bool> asked, int language) =>
            _data.Cards.Where(asked)
                .Select(c => new { Color = c.Color, CardType = c.Type, Text = c.Text[_data.Languages[language]], CardGame = c.Game })
                .ToList();

        static void Send(HttpListenerContext context, int status, object body)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}

// Stand-in for the game's own PHP leaderboard server, which can't be had: bound to 127.0.0.1 on
// the port given, it keeps the scores in memory.
//   POST submit_score.php (form: player_name, score, play_time, game_version) stores a score;
//   GET get_leaderboard.php?limit=N answers a JSON array of {player_name, score, play_time,
//   created_at}, highest score first, at most N.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public class LeaderboardServer
{
    public class Score
    {
        public string player_name { get; set; }
        public int score { get; set; }
        public float play_time { get; set; }
        public string created_at { get; set; }
    }

    private readonly HttpListener listener = new HttpListener();
    private readonly List<Score> scores = new List<Score>();

    public LeaderboardServer(int port)
    {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        new LeaderboardServer(port).Start();
        Console.WriteLine($"Leaderboard server stand-in listening on http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop() => listener.Close();

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }
            Handle(context);
        }
    }

    private void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        int status = 200;
        string body;
        if (context.Request.HttpMethod == "POST" && path.EndsWith("/submit_score.php"))
        {
            string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            Dictionary<string, string> form = text.Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .GroupBy(pair => WebUtility.UrlDecode(pair[0]))
                .ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.First().ElementAtOrDefault(1) ?? ""));
            if (form.TryGetValue("player_name", out string name) && name.Trim().Length > 0
                && form.TryGetValue("score", out string scoreText) && int.TryParse(scoreText, out int score))
            {
                float.TryParse(form.GetValueOrDefault("play_time", "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out float playTime);
                lock (scores)
                    scores.Add(new Score { player_name = name.Trim(), score = score, play_time = playTime, created_at = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") });
                body = "{\"success\":true}";
            }
            else
            {
                status = 400;
                body = "{\"success\":false,\"error\":\"player_name and score are required\"}";
            }
        }
        else if (context.Request.HttpMethod == "GET" && path.EndsWith("/get_leaderboard.php"))
        {
            if (!int.TryParse(context.Request.QueryString["limit"], out int limit) || limit < 1) limit = 10;
            lock (scores)
                body = JsonSerializer.Serialize(scores.OrderByDescending(s => s.score).Take(limit).ToList());
        }
        else
        {
            status = 404;
            body = "{\"success\":false,\"error\":\"not found\"}";
        }
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}

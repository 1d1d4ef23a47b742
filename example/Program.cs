// The example's entry point: plays the engine's part for the game and reads typed commands from
// standard input (see README). With KEY_VALUE_STORE_URL pointing at this machine and
// KEY_VALUE_SERVER=1, it also runs the online storage stand-in's server.
using System;
using System.Globalization;
using Common.KeyValueOnlineStorage;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game once through Game.Start, then turns each typed line into one call on Game or
    /// EngineHost and prints the reply.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Stays null unless both variables are set; the null-conditional Dispose at the end
            // allows for that.
            KeyValueStore.Server server = null;
            var url = Environment.GetEnvironmentVariable(KeyValueService.URL_SETTING);
            if (!string.IsNullOrEmpty(url) && Environment.GetEnvironmentVariable("KEY_VALUE_SERVER") == "1")
            {
                server = new KeyValueStore.Server(url);
            }

            Game.Start();
            Console.WriteLine("Started. Type 'help' for the commands.");
            string line;
            // Reading stops when a quit has been requested, whether by the quit command or
            // otherwise, or when standard input ends.
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Extra spaces are dropped, so "hit   2" gives the words "hit" and "2". A first
                // word starting with # marks the line to be skipped.
                var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                Console.WriteLine(Run(words));
            }
            // When input ends without a quit, the application is still quit, and this happens
            // before the server is disposed.
            if (!EngineHost.QuitRequested) UnityEngine.Application.Quit();
            server?.Dispose();
            return 0;
        }

        /// <summary>
        /// Picks the command by its first word, ignoring case, and returns the text to print.
        /// </summary>
        private static string Run(string[] words)
        {
            // Reads word i with the invariant culture, so "0.5" means half whatever the machine's
            // locale. An absent word gives the fallback.
            float Number(int i, float fallback) =>
                words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : fallback;
            switch (words[0].ToLowerInvariant())
            {
                case "wait":
                    Game.Wait(Number(1, 1f));
                    return "ok, " + Time.unscaledTime.ToString("0.0", CultureInfo.InvariantCulture) + " s";
                case "tap":
                    // With both coordinates given it taps there; otherwise it taps at the same
                    // lower-middle point that Game.Tap uses.
                    if (words.Length > 2) EngineHost.Tap(new Vector2(Number(1, 0), Number(2, 0)));
                    else EngineHost.Tap(new Vector2(Screen.width / 2f, Screen.height * 0.25f));
                    EngineHost.Frame(Game.FrameTime);
                    return "tapped";
                case "key":
                    // The key name is matched ignoring case; with no name, Escape is pressed. Two
                    // frames then run before the reply.
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words.Length > 1 ? words[1] : "Escape", true));
                    Game.Wait(Game.FrameTime * 2);
                    return "pressed";
                case "focus":
                    // Only "off" turns focus off; "focus" alone, or followed by any other word,
                    // turns it on.
                    EngineHost.Focus(words.Length < 2 || words[1] != "off");
                    EngineHost.Frame(Game.FrameTime);
                    return "focus " + (words.Length < 2 || words[1] != "off" ? "on" : "off");
                case "click":
                    return words.Length > 1 && Game.Click(words[1]) ? "clicked " + words[1] : "no active button " + (words.Length > 1 ? words[1] : string.Empty);
                case "ring":
                    var color = Game.Ring();
                    return color == null ? "no ball in flight" : "ball colour " + color;
                case "hit":
                    // The index is cast to int, so "hit 1.7" aims at goal 1; with no index it aims
                    // at goal 0.
                    return Game.Hit((int)Number(1, 0)) ? "hit delivered" : "no such goal or no ball in flight";
                case "edge":
                    return Game.Edge() ? "ball left the play area" : "no ball in flight";
                case "shoot":
                    return Game.Shoot() ? "hit" : "missed";
                case "screen":
                    return Game.PrintScreen();
                case "quit":
                    UnityEngine.Application.Quit();
                    return "bye";
                default:
                    return "commands: wait [s] | tap [x y] | key [name] | focus on|off | click <button> | ring | hit <goal> | edge | shoot | screen | quit";
            }
        }
    }
}

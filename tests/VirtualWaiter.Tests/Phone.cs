// The phone as the README starts it: the local server in process and the phone host as its own
// process, with the server-address setting and http_proxy pointing at the server.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace VirtualWaiter.Tests
{
    public sealed class Phone : IDisposable
    {
        readonly WebApplication server;
        Process host;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly string home = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));

        public Server.Store Store { get; }

        /// <summary>
        /// The phone's HOME: the app keeps its files in Documents under it.
        /// </summary>
        public string Home => home;

        /// <summary>
        /// The last screen, with the events printed while its command ran.
        /// </summary>
        public string Screen { get; private set; }

        public Phone(string login = null, string password = null)
        {
            server = Server.Program.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            Store = server.Services.GetRequiredService<Server.Store>();
            Directory.CreateDirectory(home);
            Start();
            if (login != null)
                LogIn(login, password);
        }

        void Start()
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = home,
                StandardOutputEncoding = Encoding.UTF8,
            };
            start.Environment["HOME"] = home;
            start.Environment["VIRTUALWAITER_BASE_URL"] = "http://dine-app.example";
            start.Environment["http_proxy"] = server.Urls.First();
            host = Process.Start(start);
            host.OutputDataReceived += (s, e) => lines.Add(e.Data);
            host.BeginOutputReadLine();
            Screen = Read();
        }

        /// <summary>
        /// Quits the app and starts it again with the same files and server; returns the first screen.
        /// </summary>
        public string Restart()
        {
            Quit();
            while (lines.TryTake(out _))
            {
            }
            Start();
            return Screen;
        }

        /// <summary>
        /// Stops the server, as when the phone loses its connection.
        /// </summary>
        public void StopServer() => server.StopAsync().Wait();

        void Quit()
        {
            host.StandardInput.WriteLine("quit");
            if (!host.WaitForExit(10000))
                host.Kill(true);
            host.WaitForExit();
        }

        /// <summary>
        /// Types one command and returns what the phone printed, up to the blank line that ends
        /// the screen.
        /// </summary>
        public string Do(string command)
        {
            host.StandardInput.WriteLine(command);
            host.StandardInput.Flush();
            return Screen = Read();
        }

        string Read()
        {
            var text = new StringBuilder();
            while (lines.TryTake(out var line, TimeSpan.FromSeconds(90)) && line != null && line.Length > 0)
                text.AppendLine(line);
            return text.ToString();
        }

        /// <summary>
        /// The number of the first usable element on the screen whose line holds the text.
        /// </summary>
        public int Number(string text)
        {
            var match = Regex.Matches(Screen, @"^\s*\[(\d+)\] (.*)$", RegexOptions.Multiline).FirstOrDefault(m => m.Groups[2].Value.Contains(text));
            Assert.True(match != null, $"no element \"{text}\" on the screen:\n{Screen}");
            return int.Parse(match.Groups[1].Value);
        }

        public string Tap(string text) => Do("tap " + Number(text));

        public string Type(string text, string value) => Do($"type {Number(text)} {value}");

        /// <summary>
        /// Types into the entry that follows a label, e.g. the field under "Login".
        /// </summary>
        public string Fill(string label, string value)
        {
            var screenLines = Screen.Split('\n');
            var index = Array.FindIndex(screenLines, l => l.Trim() == label);
            Assert.True(index >= 0, $"no label \"{label}\" on the screen:\n{Screen}");
            var field = screenLines.Skip(index + 1).Select(l => Regex.Match(l, @"^\s*\[(\d+)\]")).First(m => m.Success);
            return Do($"type {field.Groups[1].Value} {value}");
        }

        public string Pick(string text, string choice) => Do($"pick {Number(text)} {choice}");

        public void LogIn(string login, string password)
        {
            Do("menu");
            Tap("button: Logowanie");
            Fill("Login", login);
            Fill("Hasło", password);
            Tap("button: Zaloguj");
        }

        public void Dispose()
        {
            try
            {
                Quit();
            }
            finally
            {
                server.StopAsync().Wait();
                Directory.Delete(home, true);
            }
        }
    }
}

/*
 * Tests two app helpers directly, without the phone. QrCode.Read is tried on several inputs. The
 * API addresses that HttpConnection builds from VIRTUALWAITER_BASE_URL are checked, each case on a
 * freshly loaded copy of the app's assembly.
 */
using System;
using System.Runtime.Loader;
using VirtualWaiter.Helpers;
using Xunit;

namespace VirtualWaiter.Tests
{
    public class RuleTests
    {
        [Fact]
        public void QrCodeReadsTableAndRoomCodesAndNothingElse()
        {
            var table = QrCode.Read("{\"type\":\"table\",\"number\":\"2\"}");
            Assert.Equal(("table", "2"), (table.Type, table.Number));
            var room = QrCode.Read("{\"type\":\"room\",\"number\":\"104\"}");
            Assert.Equal(("room", "104"), (room.Type, room.Number));
            // A link, JSON without type and number, an empty string and null all give both fields
            // null.
            foreach (var text in new[] { "http://panel.dine-app.example/register/1", "{\"id\":1,\"systemName\":\"ewaiter\"}", "", null })
            {
                var code = QrCode.Read(text);
                Assert.Equal((null, null), (code.Type, code.Number));
            }
        }

        [Theory]
        [InlineData(null, "https://panel.dine-app.example", "https://x.dine-app.example")]
        [InlineData("http://dine-app.example", "http://panel.dine-app.example", "http://x.dine-app.example")]
        public void ServerAddressPutsTheHostNameInFrontOfTheSettingsHost(string setting, string panel, string restaurant)
        {
            var connection = NewConnection(setting);
            Assert.Null(connection.CurrentApiUrl);
            connection.SetCurrentApiUrl("x");
            // With no setting the scheme is https. The host name goes in front of the setting's
            // host, so x gives x.dine-app.example.
            Assert.Equal((panel, panel, restaurant), ((string)connection.PanelApiUrl, (string)connection.MainApiUrl, (string)connection.CurrentApiUrl));
        }

        // The app reads VIRTUALWAITER_BASE_URL once per process; a fresh load of its assembly
        // reads it again, as a new start would.
        static dynamic NewConnection(string setting)
        {
            const string name = "VIRTUALWAITER_BASE_URL";
            var before = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, setting);
            try
            {
                // A collectible load context gives a new copy of the assembly, so the changed
                // variable is read again. The object comes back as dynamic because its type
                // differs from the test's HttpConnection type.
                var app = new AssemblyLoadContext(setting ?? "default", true).LoadFromAssemblyPath(typeof(HttpConnection).Assembly.Location);
                return Activator.CreateInstance(app.GetType(typeof(HttpConnection).FullName));
            }
            finally
            {
                // The variable is restored only after the instance exists, so the setting has to
                // be read by then.
                Environment.SetEnvironmentVariable(name, before);
            }
        }
    }
}

using System.IO;
using System.Linq;
using Xunit;
using static PhoneListener.Tests.PhoneRun;

namespace PhoneListener.Tests
{
    public class AppTests
    {
        /// <summary>
        /// The eight lines in the order show prints them: {0} and {1} are the chosen picker items,
        /// {2} is the entry text, and {3} and {4} are the button states, so 500 gives "ENTRY 500".
        /// </summary>
        const string Screen = "LABEL Gdy zablokowany|PICKER {0}|LABEL Gdy odblokowany|PICKER {1}|LABEL Opóźnienie widoku gdy dzwoni|ENTRY {2}|BUTTON Uruchom usługę {3}|BUTTON Zakończ usługę {4}";

        static string[] ScreenOf(string[] lines) => lines.Where(l => l.StartsWith("LABEL") || l.StartsWith("PICKER") || l.StartsWith("ENTRY") || l.StartsWith("BUTTON")).ToArray();

        [Fact]
        public void Opening_shows_the_screen_and_starts_the_service_at_once()
        {
            var lines = Run("show", sdk: 22);

            Assert.Equal(new[] { "SERVICE STARTED PhoneForegroundService", "FOREGROUND 936 X-mart Contact System Mobile: Uruchomiono usługę" }, lines.Take(2));
            Assert.Equal(string.Format(Screen, "Powiadomienie na ekranie", "Widadomość toast", 1000, "disabled", "enabled").Split('|'), ScreenOf(lines));
        }

        [Theory]
        [InlineData(29, "android.permission.READ_CALL_LOG")]
        [InlineData(27, "android.permission.READ_PHONE_STATE")]
        public void Starting_the_service_needs_the_permission_of_the_SDK_level(int sdk, string permission)
        {
            var lines = Run(Started + "show", sdk);

            Assert.Equal("PERMISSION ASKED " + permission, lines[0]);
            Assert.EndsWith("Nadanie uprawnień jest wymagane do poprawnego działania usługi", lines[1]);
            Assert.Equal(new[] { "SERVICE STARTED PhoneForegroundService", "FOREGROUND 936 X-mart Contact System Mobile: Uruchomiono usługę" }, lines.Skip(2).Take(2));
            Assert.Equal(new[] { "BUTTON Uruchom usługę disabled", "BUTTON Zakończ usługę enabled" }, lines.TakeLast(2));
        }

        [Fact]
        public void Refused_permission_is_asked_again_and_keeps_the_service_stopped()
        {
            // At the default SDK 29, one request comes on opening and another comes from the tap
            // after the refusal. lines[^2] is the start button because show ends with the two
            // buttons.
            var lines = Run("deny; tap Uruchom usługę; show");

            Assert.Equal(2, lines.Count("PERMISSION ASKED"));
            Assert.Equal(0, lines.Count("SERVICE STARTED"));
            Assert.Equal("BUTTON Uruchom usługę enabled", lines[^2]);
        }

        [Fact]
        public void Stopping_the_service_tells_the_user_and_swaps_the_buttons_back()
        {
            // At SDK 22 the service is already running from opening at indices 0 and 1, so the
            // stop lines come at 2 and 3.
            var lines = Run("tap Zakończ usługę; show", sdk: 22);

            Assert.Equal("SERVICE STOPPED PhoneForegroundService", lines[2]);
            Assert.Equal("NOTIFY tag=- id=0 channel=- High X-mart Contact System Mobile: Zakończono usługę", lines[3]);
            Assert.Equal(new[] { "BUTTON Uruchom usługę enabled", "BUTTON Zakończ usługę disabled" }, lines.TakeLast(2));
        }

        [Fact]
        public void Settings_are_saved_on_leaving_and_shown_again_after_a_restart()
        {
            // Both runs share this folder, so the second run shows what the first one saved. pick
            // 1 0 and pick 2 3 set the first and second picker, and type 1 500 fills the first
            // entry.
            var data = Directory.CreateTempSubdirectory("phone").FullName;
            var saved = string.Format(Screen, "Brak akcji", "Powiadomienie w pasku stanu", 500, "disabled", "enabled").Split('|');

            Assert.Equal(saved, ScreenOf(Run("pick 1 0; pick 2 3; type 1 500; back; open; show", 22, data)));
            Assert.Equal(saved, ScreenOf(Run("show", 22, data)));
        }
    }
}

/*
 * Checks what the app shows while a call rings, is answered and is hung up, using the ring,
 * answer, hangup and wait commands after Started. Timing is checked through counts: a 2500 ms wait
 * leaves room for a first notice and one repeat two seconds later.
 */
using System.Linq;
using Xunit;
using static PhoneListener.Tests.PhoneRun;

namespace PhoneListener.Tests
{
    public class CallTests
    {
        const string Known = "Dzwoni 555010100 [Nortezo]";
        const string HeadsUp = "NOTIFY tag=X-mart Contact System Mobile id=4321 channel=com.nortezo.contact.system.heads Max X-mart Contact System Mobile: ";

        [Fact]
        public void Ringing_repeats_the_toast_every_two_seconds_on_an_unlocked_phone()
        {
            var lines = Run(Started + "ring 555010100; wait 2500");

            Assert.Equal(2, lines.Count("TOAST " + Known));
        }

        [Fact]
        public void Ringing_on_a_locked_phone_pops_the_heads_up_up_again_until_answered()
        {
            var lines = Run(Started + "lock; ring 555010100; wait 2500; answer 555010100; wait 2500");

            // Splits the output at the first "talking" heads-up. Before it, the ringing heads-up
            // must appear at least twice and be removed; after it, it must not appear. If that
            // line is missing, IndexOf gives -1, Take yields nothing and the check fails.
            var answered = System.Array.IndexOf(lines, HeadsUp + "Rozmawiasz z 555010100 [Nortezo]");
            Assert.True(lines.Take(answered).Count(HeadsUp + Known) >= 2);
            Assert.Contains("REMOVED tag=X-mart Contact System Mobile id=4321", lines.Take(answered));
            Assert.Equal(0, lines.Skip(answered).Count(HeadsUp + Known));
        }

        [Fact]
        public void Below_Android_8_the_heads_up_is_removed_after_two_seconds_and_pops_up_again()
        {
            var lines = Run(Started + "lock; ring 555010100; wait 2500", sdk: 25);

            Assert.Equal(2, lines.Count("NOTIFY tag=X-mart Contact System Mobile id=4321 channel=- High X-mart Contact System Mobile: " + Known));
            Assert.Contains("REMOVED tag=X-mart Contact System Mobile id=4321", lines);
        }

        [Theory]
        [InlineData("pick 2 3", "NOTIFY tag=X-mart Contact System Mobile id=4321 channel=com.nortezo.contact.system.silent Default", 1)]
        [InlineData("pick 2 0", "", 0)]
        public void Ringing_shows_a_silent_notification_once_or_nothing_as_chosen(string choice, string start, int count)
        {
            // With start empty, every line matches, so the second case counts any line naming the
            // call, toasts included.
            var lines = Run(Started + choice + "; ring 555010100; wait 2500");

            Assert.Equal(count, lines.Count(l => l.StartsWith(start) && l.Contains(Known)));
        }

        [Fact]
        public void A_call_from_another_number_is_unknown()
        {
            var lines = Run(Started + "ring 555-010-100");

            Assert.StartsWith("TOAST Dzwoni 555-010-100 [Nieznany]", lines.Last());
        }

        [Fact]
        public void Answering_stops_the_ringing_and_tells_once_who_is_talking()
        {
            var lines = Run(Started + "ring 555010100; wait 500; answer 555010100; wait 2500");

            // Skip(4) passes the four start lines Started gives at SDK 29. Answering at 500 ms
            // beats the two-second repeat, so one toast of each kind remains, compared on the text
            // before " / ".
            Assert.Equal(new[] { "TOAST " + Known, "TOAST Rozmawiasz z 555010100 [Nortezo]" }, lines.Skip(4).Select(l => l.Split(" / ")[0].TrimEnd()));
        }

        [Fact]
        public void Hanging_up_tells_the_length_only_of_an_answered_call()
        {
            // Index 6 follows the four start lines and the ringing and talking toasts. 123 is hung
            // up unanswered, so it adds only its ringing toast.
            var lines = Run(Started + "ring 555010100; answer 555010100; wait 1100; hangup 555010100; ring 123; hangup 123; wait 2500");

            Assert.Equal(1, lines.Count("TOAST Rozmowa trwała"));
            Assert.Equal("TOAST Rozmowa trwała 1 sekunda ", lines[6]);
            Assert.Equal(1, lines.Skip(7).Count("TOAST Dzwoni 123"));
        }

        [Fact]
        public void The_phone_state_receiver_takes_each_broadcast_without_effect()
        {
            // With the permission refused the service never starts, so only the request and the
            // line after it are printed.
            var lines = Run("deny; ring 555010100; answer 555010100; hangup 555010100");

            Assert.Equal(2, lines.Length);
        }
    }
}

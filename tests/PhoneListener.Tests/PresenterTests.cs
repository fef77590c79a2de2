/*
 * Calls the private ToPrettyFormat by reflection and checks that each unit takes the Polish form
 * its count needs, as in 1 dzień, 2 dni and 5 godzin.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using PhoneListener.Logic;
using Xunit;

namespace PhoneListener.Tests
{
    public class PresenterTests
    {
        [Theory]
        [InlineData(0, 0, 0, 0, "0 sekund")]
        [InlineData(1, 2, 3, 4, "1 dzień 2 godziny 3 minuty 4 sekundy ")]
        [InlineData(2, 5, 59, 30, "2 dni 5 godzin 59 minut 30 sekund ")]
        [InlineData(0, 0, 1, 30, "1 minuta 30 sekund ")]
        public void Call_length_names_each_unit_in_the_form_its_count_takes(int days, int hours, int minutes, int seconds, string text)
        {
            // No constructor runs, so the method must work on an instance whose fields are unset.
            var presenter = RuntimeHelpers.GetUninitializedObject(typeof(PhoneCallsPresenter));
            var toPrettyFormat = typeof(PhoneCallsPresenter).GetMethod("ToPrettyFormat", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal(text, toPrettyFormat.Invoke(presenter, new object[] { new TimeSpan(days, hours, minutes, seconds) }));
        }
    }
}

/*
 * Turns call-state events from the phone service into on-screen messages. On construction it
 * subscribes to CallStateChanged and takes the shared app state. Each event builds a description
 * from the call type and number, and ShowTelephonyMessage picks how to show it from the lock
 * status and the state's view settings. Two fields carry data from one event to the next: an
 * OfHook event records that a call was answered and when, and the next Idle event uses them to
 * report how long the call lasted.
 */
using PhoneListener.Services;
using PhoneListener.ViewModels;
using System;
using System.Text;
using System.Threading;

namespace PhoneListener.Logic
{
    class PhoneCallsPresenter
    {
        #region Fields

        /// <summary>
        /// Raises the call events and does every display action; the presenter shows nothing by
        /// itself.
        /// </summary>
        private readonly IPhoneCallService service;
        private readonly PhoneAppState state;

        /// <summary>
        /// Set on OfHook and cleared on Ringing or after an Idle report, so an Idle reports a
        /// duration only when an answered call came before it.
        /// </summary>
        bool wasOfHook = false;
        /// <summary>
        /// Start time of the latest answered call; it is read only while wasOfHook is true.
        /// </summary>
        DateTime lastOfHookTime = DateTime.MinValue;

        #endregion Fields

        #region Constructor

        public PhoneCallsPresenter(IPhoneCallService service)
        {
            this.service = service;
            this.service.CallStateChanged += Service_CallStateChanged;

            // The view and delay settings are read from this state each time a message is shown,
            // not copied here.
            this.state = BaseViewModel.State;
        }

        #endregion Constructor

        /// <summary>
        /// The view is chosen when the message is shown: IsDeviceLocked selects the locked or
        /// unlocked setting, and its value picks a toast, a heads-up notification, a silent
        /// notification or nothing.
        /// </summary>
        private void ShowTelephonyMessage(string text, bool isInfinite)
        {
            var viewEnum = service.IsDeviceLocked() ? state.PhoneViewWhenLocked : state.PhoneViewWhenUnlocked;
            switch (viewEnum)
            {
                case PhoneViewEnum.Notning:
                    break;

                case PhoneViewEnum.Toast:
                    service.ShowToast(text, isInfinite);
                    break;

                case PhoneViewEnum.PushHeads:
                    // Only the heads-up style waits, blocking the thread that raised the event for
                    // DelayViewWhenCalling milliseconds before posting.
                    Thread.Sleep(state.DelayViewWhenCalling);
                    service.ShowNotification(text, isInfinite, true);
                    break;

                case PhoneViewEnum.PushSilent:
                    service.ShowNotification(text, isInfinite, false);
                    break;

                // A value outside the four declared members, such as an integer cast to the enum,
                // throws here.
                default:
                    throw new NotImplementedException(viewEnum.ToString());
            }
        }

        #region Convert TimeSpan

        /// <summary>
        /// Drops milliseconds and leaves out zero parts, so 1 day and 5 seconds gives "1 dzień 5
        /// sekund ".
        /// </summary>
        private string ToPrettyFormat(TimeSpan span)
        {
            // A span under one second yields an explicit text instead of an empty string.
            if (span < TimeSpan.FromSeconds(1)) return "0 sekund";

            StringBuilder sb = new StringBuilder();
            if (span.Days > 0)
            {
                // Days only tell one from more, without the split used below; 3 days gives "3
                // dni".
                sb.AppendFormat("{0} {1} ", span.Days, span.Days > 1 ? "dni" : "dzień");
            }
            if (span.Hours > 0)
            {
                // 1 takes the singular, counts ending in 2 to 4 (but not 12 to 14) the other plural
                // form; 1 hour gives "1 godzina", 3 gives "3 godziny", 5 gives "5 godzin".
                sb.AppendFormat("{0} {1} ", span.Hours, Form(span.Hours, "godzina", "godziny", "godzin"));
            }
            if (span.Minutes > 0)
            {
                sb.AppendFormat("{0} {1} ", span.Minutes, Form(span.Minutes, "minuta", "minuty", "minut"));
            }
            if (span.Seconds > 0)
            {
                sb.AppendFormat("{0} {1} ", span.Seconds, Form(span.Seconds, "sekunda", "sekundy", "sekund"));
            }

            // Each part ends with a space, so the result has a trailing space; 90 seconds gives "1
            // minuta 30 sekund ".
            return sb.ToString();
        }

        /// <summary>
        /// Picks the Polish plural from the last two digits: 22 gives few, 21 and 0 give many, and
        /// 12 gives many because its tens digit is 1.
        /// </summary>
        private static string Form(int count, string one, string few, string many)
        {
            if (count == 1) return one;
            return count % 10 >= 2 && count % 10 <= 4 && count / 10 % 10 != 1 ? few : many;
        }

        #endregion Convert TimeSpan

        #region Event Handlers

        /// <summary>
        /// Handles each event on the thread that raises it, and a call type outside the three
        /// declared ones throws.
        /// </summary>
        private void Service_CallStateChanged(object sender, CallStateEventArgs e)
        {
            // Trim removes only spaces and then dashes at the ends; inner characters stay, and
            // Contains matches the digit sequence anywhere in what remains.
            var isKnown = e.Number.Trim(' ').Trim('-').Contains("555010100");
            string knownText = isKnown ? "Nortezo" : "Nieznany";
            string description = String.Empty;

            switch (e.CallType)
            {
                case CallStateType.Idle:
                    // Every Idle clears any message left from ringing or the call, before deciding
                    // whether to report a duration.
                    service.ForceStopMessages();

                    if (wasOfHook)
                    {
                        // Cleared first, so a second Idle event does not report the same call
                        // again.
                        wasOfHook = false;
                        var span = DateTime.Now - lastOfHookTime;
                        var msValue = span.TotalMilliseconds;

                        // An exact zero gives the no-call text; any positive span is formatted,
                        // and under one second it becomes the zero-seconds text.
                        if (msValue == 0d)
                        {
                            description = "Brak rozmowy";
                        }
                        else
                        {
                            description = "Rozmowa trwała " + ToPrettyFormat(TimeSpan.FromMilliseconds(msValue));
                        }

                        ShowTelephonyMessage(description, false);
                    }
                    break;

                case CallStateType.Ringing:
                    // Reset so that an Idle after a ring that was never answered reports nothing.
                    wasOfHook = false;

                    // The extra text depends on whether the number is known; both variants start
                    // on a new line after the number and its label.
                    var msg = !isKnown ?
                        Environment.NewLine + " abc 1234 długa notatka na ten temat " + Environment.NewLine + " nie odbierać" :
                        Environment.NewLine + " Z****O TY K***O J****A PRZESTAŃ MI RODZINĘ PRZEŚLADOWAĆ";
                    description = "Dzwoni " + e.Number + " [" + knownText + "] " + msg;
                    // Shown as infinite so it stays up while ringing; ForceStopMessages on OfHook
                    // or Idle removes it.
                    ShowTelephonyMessage(description, true);
                    break;

                case CallStateType.OfHook:
                    wasOfHook = true;
                    // Local time; the Idle handler subtracts it from DateTime.Now to get the call
                    // length.
                    lastOfHookTime = DateTime.Now;
                    description = "Rozmawiasz z " + e.Number + " [" + knownText + "]";
                    // Removes the ringing message before the call-in-progress one is posted.
                    service.ForceStopMessages();
                    ShowTelephonyMessage(description, false);
                    break;

                default:
                    throw new NotImplementedException(e.CallType.ToString());
            }
        }

        #endregion Event Handlers
    }
}

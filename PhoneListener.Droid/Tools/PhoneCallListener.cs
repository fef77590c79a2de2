/*
 * Receives call-state callbacks from the TelephonyManager and, while IsActive is true, maps
 * Android's CallState values onto CallStateType and passes them, with the phone number, to the
 * PhoneCallService given in the constructor.
 */
using Android.Provider;
using Android.Telephony;
using Xamarin.Forms.Internals;
using PhoneListener.Droid.Services;
using PhoneListener.Services;

namespace PhoneListener.Droid.Tools
{
    public class PhoneCallListener : PhoneStateListener
    {
        public bool IsActive { get; set; }

        private PhoneCallService service;

        public PhoneCallListener(PhoneCallService service)
        {
            this.service = service;
        }

        public override void OnCallStateChanged(CallState state, string phoneNumber)
        {
            base.OnCallStateChanged(state, phoneNumber);

            // PhoneForegroundService clears IsActive in OnDestroy, so callbacks that still arrive
            // afterwards are dropped.
            if (!IsActive)
                return;

            // Any state other than these three is ignored.
            switch (state)
            {
                case CallState.Idle:
                    service.FireCallStateChanged(CallStateType.Idle, phoneNumber);
                    break;

                case CallState.Offhook:
                    service.FireCallStateChanged(CallStateType.OfHook, phoneNumber);
                    break;

                case CallState.Ringing:
                    service.FireCallStateChanged(CallStateType.Ringing, phoneNumber);
                    break;
            }
        }
    }
}

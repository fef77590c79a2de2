/*
 * Declares the call states and the platform call service: permission check, message display and
 * clearing, starting and stopping the background service, a lock check and the event that feeds
 * the presenter.
 */
using System;

namespace PhoneListener.Services
{
    public enum CallStateType
    {
        Idle = 0,
        Ringing = 1,
        /// <summary>
        /// Marks an answered call; the presenter times each call from this state.
        /// </summary>
        OfHook = 2
    }

    public interface IPhoneCallService
    {
        bool CheckPermissions();
        void SendNotification(String messageBody);
        void ShowToast(String message, bool isInfinite);
        void ShowNotification(String message, bool isInfinite, bool isHeadups);
        void ForceStopMessages();

        bool IsServiceRunning();
        void RunService();
        void KillService();

        event EventHandler<CallStateEventArgs> CallStateChanged;
        bool IsDeviceLocked();
    }
}

/*
 * Carries one call-state change, its type and phone number, from the service to its subscribers;
 * both are set once in the constructor.
 */
using System;

namespace PhoneListener.Services
{
    public class CallStateEventArgs : EventArgs
    {
        public CallStateType CallType { get; private set; }
        public String Number { get; private set; }
        public CallStateEventArgs(CallStateType callType, String number)
        {
            CallType = callType;
            Number = number;
        }
    }
}

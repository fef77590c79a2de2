/*
 * Exposes a message key whose value equals its own property name.
 */
namespace PhoneListener
{
    internal static class Msgs
    {
        public static string ServiceStateChanged => nameof(ServiceStateChanged);
    }
}

/*
 * Holds the phone views shown when the screen is locked and unlocked, plus a delay used while
 * calling, and stores them through Xamarin.Essentials Preferences. The constructor's defaults
 * match the fallbacks that Read uses, so a fresh object and a first Read give the same values.
 * Enum values are saved and loaded as ints.
 */
using PhoneListener.Logic;
using System;

namespace PhoneListener
{
    class PhoneAppState
    {
        public PhoneViewEnum PhoneViewWhenLocked { get; set; }
        public PhoneViewEnum PhoneViewWhenUnlocked { get; set; }
        public int DelayViewWhenCalling { get; set; }
        public PhoneAppState()
        {
            this.DelayViewWhenCalling = 1000;
            this.PhoneViewWhenLocked = PhoneViewEnum.PushHeads;
            this.PhoneViewWhenUnlocked = PhoneViewEnum.Toast;
        }
        public void Read()
        {
            // Falls back to 1000 when no value is stored under this key.
            DelayViewWhenCalling = Xamarin.Essentials. Preferences.Get(nameof(DelayViewWhenCalling), 1000);
            // The stored int is cast straight back to the enum.
            PhoneViewWhenLocked =  (PhoneViewEnum)Xamarin.Essentials.Preferences.Get(nameof(PhoneViewWhenLocked), Convert.ToInt32(PhoneViewEnum.PushHeads));
            PhoneViewWhenUnlocked = (PhoneViewEnum)Xamarin.Essentials.Preferences.Get(nameof(PhoneViewWhenUnlocked), Convert.ToInt32(PhoneViewEnum.Toast));
        }
        public void Write()
        {
            Xamarin.Essentials.Preferences.Set(nameof(DelayViewWhenCalling), DelayViewWhenCalling);
            Xamarin.Essentials.Preferences.Set(nameof(PhoneViewWhenLocked), Convert.ToInt32(PhoneViewWhenLocked));
            Xamarin.Essentials.Preferences.Set(nameof(PhoneViewWhenUnlocked), Convert.ToInt32(PhoneViewWhenUnlocked));
        }
        public void Clear()
        {
            // Removes every value in the default preferences store, not only the three keys Write
            // sets.
            Xamarin.Essentials.Preferences.Clear();
        }
    }
}

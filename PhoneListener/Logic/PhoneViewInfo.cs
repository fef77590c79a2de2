/*
 * Defines the four display styles for a call message and wraps each one in a bindable item with an
 * integer id and a Polish label. GetPhoneViewInfos builds one item for each enum member, and the
 * view model uses that list as its choices and to map ids back to styles.
 */
using System;
using System.Collections.Generic;

namespace PhoneListener.Logic
{
    /// <summary>
    /// The integer values also serve as the item ids, so renumbering them changes the ids the view
    /// model binds to.
    /// </summary>
    enum PhoneViewEnum
    {
        Notning = 0,
        Toast = 1,
        PushHeads = 2,
        PushSilent = 3,
    }

    class PhoneViewInfo
    {
        public static List<PhoneViewInfo> GetPhoneViewInfos()
        {
            var list = new List<PhoneViewInfo>();
            // Enum.GetValues returns members sorted by their underlying value, so the list runs
            // from Id 0 to Id 3.
            foreach (PhoneViewEnum i in Enum.GetValues(typeof(PhoneViewEnum)))
            {
                list.Add(new PhoneViewInfo(i));
            }
            return list;
        }

        #region Bindable

        public int Id { get; private set; }
        public PhoneViewEnum ViewEnum { get; private set; }
        public String Text { get; private set; }

        #endregion Bindable

        #region Constructor

        /// <summary>
        /// A parameterless instance describes Notning.
        /// </summary>
        public PhoneViewInfo()
        {
            FillFrom(PhoneViewEnum.Notning);
        }

        private PhoneViewInfo(PhoneViewEnum viewEnum)
        {
            FillFrom(viewEnum);
        }

        private void FillFrom(PhoneViewEnum viewEnum)
        {
            ViewEnum = viewEnum;
            // Id is the enum's underlying value; Toast gives 1.
            Id = Convert.ToInt32(viewEnum);

            switch (viewEnum)
            {
                case PhoneViewEnum.Notning:
                    Text = "Brak akcji";
                    break;

                case PhoneViewEnum.Toast:
                    Text = "Widadomość toast";
                    break;

                case PhoneViewEnum.PushHeads:
                    Text = "Powiadomienie na ekranie";
                    break;

                case PhoneViewEnum.PushSilent:
                    Text = "Powiadomienie w pasku stanu";
                    break;

                default:
                    throw new NotImplementedException(viewEnum.ToString());
            }
        }

        #endregion Constructor
    }
}

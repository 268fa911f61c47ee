/*
 * Contract for a confirmation dialog that reports the user's choice through a bool callback.
 */
using System;

namespace client_unity_utils
{
    public interface IConfirmationBox
    {
        void GlobalNormalConfirmBox(string infoString, Action<bool> callBack, 
            string okText = "OK", string cancelText = "CANCEL");
    }
}

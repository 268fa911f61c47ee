/*
 * Warning popup service. It is attached under a parent transform; the OK and cancel callbacks
 * default to null, and Close and Dispose end it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace client_main_interface
{
    public interface IWarningBoxManager
    {
        void Init(Transform parentNode);
        void AddPureTextWarning(string message);
        void AddSimpleWarning(string message, string okLabel, UnityAction okAction = null);
        void AddComplicatedWarning(string message, string okLabel, string cancelLabel, UnityAction okAction = null, UnityAction cancelAction = null);
        void Close();
        void Dispose();
    }
}

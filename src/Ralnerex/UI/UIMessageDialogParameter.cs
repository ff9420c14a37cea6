// Own parameters of the message dialog: texts, button style and names, and the callback told which button was pressed.
using System;
using UnityEngine;

namespace Ralnerex.UI
{
    public enum UIMessageDialogActionStyle
    {
        Ok,
        Ok_Cancel,
        Yes_No
    }

    public enum UIMessageDialogAction
    {
        Ok,
        Cancel,
        Yes,
        No
    }

    public class UIMessageDialogParameter
    {
        public string MessageTitle;
        public string MessageBody;
        public UIMessageDialogActionStyle dialogActionStyle;
        public Action<UIMessageDialogAction> Callback;

        public string ButtonOkName;
        public string ButtonCancelName;
        public string ButtonYesName;
        public string ButtonNoName;
        public bool Scrollable;
        public TextAnchor MessageBodyTextAnchor = TextAnchor.MiddleCenter;

        public bool CloseDialogOnOK = true;
        public bool CloseDialogOnYes = true;
        public bool CloseDialogOnNo = true;

        public void ExcuteOK()
        {
            Excute(UIMessageDialogAction.Ok);
        }

        public void ExcuteCancelOrClose()
        {
            Excute(UIMessageDialogAction.Cancel);
        }

        public void ExcuteYes()
        {
            Excute(UIMessageDialogAction.Yes);
        }

        public void ExcuteNo()
        {
            Excute(UIMessageDialogAction.No);
        }

        private void Excute(UIMessageDialogAction action)
        {
            if (Callback != null)
                Callback(action);
        }
    }
}

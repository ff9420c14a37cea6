using System.Collections.Generic;
using Ralnerex.UI;
using Valvanix;
using Valvanix.API;
using Valvanix.Dialog;
using Valvanix.Manager;
using Xunit;

namespace Program.Tests
{
    // The dialogs that UIManage shows by name, driven as a user would once shown.
    public class DialogTests
    {
        private const string Dialogs = "UIManage/General/";
        private readonly List<string> _calls = new List<string>();

        private Script Start()
        {
            return new Script().Do("scene scene_nowhere");
        }

        [Fact]
        public void MessageDialogRunsTheCallbackOfTheButtonPressed()
        {
            Script run = Start();
            UIManage.ShowMessageDialog("Leave", "Leave the table?", UIMessageDialogActionStyle.Yes_No, act => _calls.Add(act.ToString()));
            run.Do("wait 1", "click " + Dialogs + "MessageDialog/UIContent/Body/Buttons/btnNo", "wait 1");
            UIManage.ShowLoading(true);
            Assert.True(UIManage.IsLoadingModelVisible);
            UIManage.HideLoading();
            Assert.False(UIManage.IsLoadingModelVisible);
            Assert.Equal(new[] { "No" }, _calls);
            Assert.Contains("-- dialog MessageDialog: Leave | Leave the table?", run.Output);
            Assert.Contains("-- dialog MessageDialog hidden", run.Output);
        }

        [Fact]
        public void PinDialogGivesThePinToItsCallerWhichMayRefuseIt()
        {
            Script run = Start();
            UIManage.Instance.ShowDialog("PinCodeDialog", new UIPinCodeDialog.Params
            {
                isNewPin = true,
                SavedPinCode = "",
                onSubmit = (dialog, pin) =>
                {
                    _calls.Add(pin);
                    if (pin.Length < 6) dialog.SetValidateMessage("PIN must have 6 digits");
                    else dialog.Close();
                }
            });
            string pin = Dialogs + "PinCodeDialog/UIContent/";
            run.Do("wait 1", "type " + pin + "PinInput 123", "click " + pin + "btnSubmitPinCode", "print " + pin + "MessageValidate",
                "type " + pin + "PinInput 123456", "click " + pin + "btnSubmitPinCode", "wait 1");
            Assert.Equal(new[] { "123", "123456" }, _calls);
            Assert.Contains("PIN must have 6 digits", run.Output);
            Assert.Contains("-- dialog PinCodeDialog hidden", run.Output);
        }

        [Fact]
        public void ResetPasswordChecksItsFieldsBeforeSubmitting()
        {
            Script run = Start();
            UIManage.Instance.ShowDialog("ResetPasswordDialog", new ResetPasswordDialog.Params { onSubmit = (dialog, sent) => _calls.Add(sent.newPass) });
            string reset = Dialogs + "ResetPasswordDialog/";
            run.Do("wait 1", "type " + reset + "PasswordOld old1", "type " + reset + "PasswordNew new1", "type " + reset + "BankAccount 12345",
                "click " + reset + "SubmitButton", "wait 1", "click " + Dialogs + "MessageDialog/UIContent/Body/Buttons/btnOK_Center", "wait 1");
            Assert.Contains("Please confirm the new password.", run.Output);
            UIManage.Instance.ShowDialog("ResetPasswordDialog", new ResetPasswordDialog.Params { onSubmit = (dialog, sent) => _calls.Add(sent.newPass) });
            run.Do("wait 1", "type " + reset + "PasswordOld old1", "type " + reset + "PasswordNew new1", "type " + reset + "PasswordConfirm new2",
                "type " + reset + "BankAccount 12345", "click " + reset + "SubmitButton", "wait 1");
            Assert.Contains("The new password and its confirmation differ.", run.Output);
            Assert.Empty(_calls);
        }

        [Fact]
        public void SettingsSwitchesAreKeptAndSignOutLeadsToTheLoginScene()
        {
            Script run = Start();
            UIManage.Instance.ShowDialog("SettingDialog");
            string settings = Dialogs + "SettingDialog/";
            run.Do("wait 1", "toggle " + settings + "Music off", "toggle " + settings + "Vibrate off");
            Assert.False(DWSettings.Instance.GetConfigAsBool(SettingName.BGM));
            Assert.False(DWSettings.Instance.GetConfigAsBool(SettingName.Vibrate));
            run.Do("click " + settings + "ButtonSignout", "wait 1", "click " + Dialogs + "LogOutBox/UIContent/YesBtn", "wait 1");
            Assert.Contains("-- dialog LogOutBox", run.Output);
            Assert.Contains("-- scene loaded scene_login", run.Output);
        }

        [Fact]
        public void HelpOpensFromSettingsAndCloses()
        {
            Script run = Start();
            UIManage.Instance.ShowDialog("SettingDialog");
            run.Do("wait 1", "click " + Dialogs + "SettingDialog/ButtonHelp", "wait 1", "click " + Dialogs + "HelpPanel/CloseBtn", "wait 1");
            Assert.Contains("-- dialog HelpPanel", run.Output);
            Assert.Contains("-- dialog HelpPanel hidden", run.Output);
        }

        [Fact]
        public void NewsDialogLoadsTheNewsPageOfThisMachine()
        {
            Start();
            DWNewsDialog news = (DWNewsDialog)UIManage.Instance.ShowDialog("NewsDialog");
            Assert.Equal(ValvanixAPI.NewsUrl, news.WebView.Url);
            Assert.StartsWith("http://127.0.0.1:", news.WebView.Url);
        }

        [Fact]
        public void UpdateNoteShowsTheNoteAndConfirms()
        {
            Script run = Start();
            UIManage.Instance.ShowDialog("UpdateNoteDialog", new DWUpdateNoteDialog.Params
            {
                NoteContent = "Version 1.1\\n- faster lobby",
                OnConfirm = note => _calls.Add("confirm")
            });
            run.Do("wait 1", "print " + Dialogs + "UpdateNoteDialog/noteLabel", "click " + Dialogs + "UpdateNoteDialog/confirmbutton", "wait 1");
            Assert.Contains("Version 1.1\n- faster lobby", run.Output);
            Assert.Equal(new[] { "confirm" }, _calls);
        }

        [Fact]
        public void NoticesAndAlertsAreShownInTurn()
        {
            Script run = Start();
            UINotification notes = UIManage.Notification;
            notes.AddMessage("Server maintenance", UINotification.NotificationType.System);
            notes.AddMessage("First alert", UINotification.NotificationType.Alerts);
            notes.AddMessage("Second alert", UINotification.NotificationType.Alerts);
            run.Do("wait 0.1");
            Assert.Equal("Server maintenance", notes.lblMessageHorizontal.text);
            Assert.Equal("First alert", notes.lblMessageVertical.text);
            run.Do("wait 2");
            Assert.Equal("Second alert", notes.lblMessageVertical.text);
        }

        [Fact]
        public void TermsComeInTheChosenLanguageAndAMissingTermShowsItsName()
        {
            Start();
            Assert.True(DWLocalizationManager.ReloadLanguage("English"));
            Assert.Equal("Change your password", DWLocalizationManager.GetString("changepass"));
            Assert.Equal("You cannot leave during a game.", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"));
            Assert.False(DWLocalizationManager.ReloadLanguage("Thai"));
            Assert.True(DWLocalizationManager.ReloadLanguage("Indonesian"));
            Assert.Equal("Ganti kata sandi Anda", DWLocalizationManager.GetString("changepass"));
            Assert.Equal("Joining the table", DWLocalizationManager.GetString("JOINING")); // no Indonesian cell: the English text
            Assert.Equal("no_such_term", DWLocalizationManager.GetString("no_such_term"));
            DWLocalizationManager.ReloadLanguage("English");
        }
    }
}

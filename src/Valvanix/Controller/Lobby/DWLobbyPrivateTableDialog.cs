// Own lobby dialog: the private-table panel (create a private table and join it, or list the private tables) and the password prompt of a locked table.
using System;
using CodeLib;
using CodeLib.Controller;
using Frameworks.MVC;
using Ralnerex.UI;
using UnityEngine;
using UnityEngine.UI;
using Valvanix.API;
using Valvanix.API.Response;
using Valvanix.Manager;

namespace Valvanix.Controller.Lobby
{
    public class DWLobbyPrivateTableDialog : UnityTransform
    {
        // The password prompt: OnSubmit gets the Params back with the Password typed.
        public class DWLobbyTablePrivateView : UnityTransform
        {
            public class Params
            {
                public Action<Params> OnSubmit;
                public string Password;
            }

            private InputField inputPassword;
            private Params current;

            public Action OnClosed;

            public DWLobbyTablePrivateView(Transform _transform) : base(_transform)
            {
            }

            public override void InitTrans(Transform _transform)
            {
                base.InitTrans(_transform);
                ViewSerializableContainer container = _transform.GetComponent<ViewSerializableContainer>();
                inputPassword = container.GetItemComponent<InputField>("inputPassword");
                container.GetItemComponent<Button>("btnSubmit").onClick.AddListener(Submit);
                container.GetItemComponent<Button>("btnClose").onClick.AddListener(Hide);
                gameObject.SetActive(false);
            }

            public void Show(Params _params)
            {
                current = _params;
                inputPassword.text = string.Empty;
                gameObject.SetActive(true);
            }

            public void Hide()
            {
                gameObject.SetActive(false);
                if (OnClosed != null) OnClosed();
            }

            private void Submit()
            {
                if (current == null || string.IsNullOrEmpty(inputPassword.text)) return;

                Params submitted = current;
                submitted.Password = inputPassword.text;
                current = null;
                Hide();
                if (submitted.OnSubmit != null) submitted.OnSubmit(submitted);
            }
        }

        public DWLobbyController LobbyController { get; private set; }

        private DWLobbyTablePrivateView passwordView;
        private UIEnumToggleGroup privateTab;
        private GameObject createTableView;
        private InputField inputTableName;
        private InputField inputPassword;
        private UIEnumToggleGroup playerChoice;
        private bool shownForPassword;

        public bool IsShow
        {
            get { return gameObject && gameObject.activeSelf; }
        }

        public DWLobbyPrivateTableDialog(DWLobbyController lobbyController, Transform _transform) : base(_transform)
        {
            LobbyController = lobbyController;
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
            ViewSerializableContainer container = _transform.GetComponent<ViewSerializableContainer>();
            privateTab = container.GetItemComponent<UIEnumToggleGroup>("privateTab");
            createTableView = container.GetItem<GameObject>("createTableView");
            inputTableName = container.GetItemComponent<InputField>("createTableView/inputTableName");
            inputPassword = container.GetItemComponent<InputField>("createTableView/inputPassword");
            playerChoice = container.GetItemComponent<UIEnumToggleGroup>("createTableView/playerChoice");

            passwordView = new DWLobbyTablePrivateView(container.GetItemComponent<Transform>("tablePrivateView"));
            passwordView.OnClosed = OnPasswordViewClosed;
            AddChild(passwordView);

            gameObject.SetActive(false);
        }

        public void Show()
        {
            shownForPassword = false;
            gameObject.SetActive(true);
            OnTabChanged();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        // Tab "TableList" lists the private tables; any other tab shows the form that creates one.
        public void OnTabChanged()
        {
            bool isList = SelectedName(privateTab) == "TableList";
            createTableView.SetActive(!isList);
            if (isList) LobbyController.OnRoomListPrefresh(true);
        }

        public void ShowPasswordeDialog(DWLobbyTablePrivateView.Params _params)
        {
            if (!IsShow)
            {
                shownForPassword = true;
                createTableView.SetActive(false);
                gameObject.SetActive(true);
            }
            passwordView.Show(_params);
        }

        private void OnPasswordViewClosed()
        {
            if (shownForPassword) Hide();
            shownForPassword = false;
        }

        public void OnCreateTableClicked()
        {
            string tableName = inputTableName.text.Trim();
            string password = inputPassword.text;
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(password))
            {
                UIManage.ShowMessageDialog("Error", DWLocalizationManager.GetString("privtb_empty_field"), UIMessageDialogActionStyle.Ok);
                return;
            }

            string players = SelectedName(playerChoice);
            UIManage.ShowInlineLoading(DWLocalizationManager.GetString("CREATING_TABLE"), true);
            ValvanixAPI.doCreatePrivateTable(DWGlobal.Instance.LobbyGameId, tableName, password, LobbyController.SelectedRoomType, "normal",
                string.IsNullOrEmpty(players) ? "9" : players, DWGlobal.Instance.Cookie, OnTableCreated);
        }

        private void OnTableCreated(DWPrivateTableResponse _res)
        {
            UIManage.HideInlineLoading();
            if (!_res.IsSuccess)
            {
                UIManage.ShowMessageDialog("Error", DWLocalizationManager.GetString(_res.ErrorMessage), UIMessageDialogActionStyle.Ok);
                return;
            }

            // The creator knows the password: the table is joined with it, without the prompt.
            _res.TableInfo.TablePassword = _res.Password;
            LobbyController.JoinGame(_res.TableInfo);
        }

        private static string SelectedName(UIEnumToggleGroup group)
        {
            if (group && group.toogleGroup && group.toogleGroup.AnyTogglesOn())
                foreach (Toggle toggle in group.toogleGroup.ActiveToggles())
                    return toggle.gameObject.name;
            return string.Empty;
        }
    }
}

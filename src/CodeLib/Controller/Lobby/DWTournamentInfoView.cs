// Own view of the tournament in focus (DWGlobal.RoomTourInfo): asks its details and shows the status panel that its status names.
using BestHTTP;
using Frameworks.MVC;
using UnityEngine;
using Valvanix;
using Valvanix.API;
using Valvanix.API.Response;
using static CodeLib.Controller.Lobby.Model.DWLobbyTourModel;

namespace CodeLib.Controller.Lobby
{
    public class DWTournamentInfoView : UnityTransform
    {
        public LobbyRegisterStatusView registerStatus;
        public LobbyRunStatusView runStatus;
        public LobbyBreakStatusView breakStatus;
        public LobbyCompleteStatusView completeStatus;

        public TouramentModel Model { get; private set; }

        private DWListTournamentTableResponse.DWTournamentTableInfo _shown;
        private HTTPRequest _request;

        public DWTournamentInfoView(Transform _transform) : base(_transform)
        {
        }

        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);

            ViewSerializableContainer container = _transform.GetComponent<ViewSerializableContainer>();
            registerStatus = new LobbyRegisterStatusView(container.GetItemComponent<Transform>("registerStatus"));
            runStatus = new LobbyRunStatusView(container.GetItemComponent<Transform>("runStatus"));
            breakStatus = new LobbyBreakStatusView(container.GetItemComponent<Transform>("breakStatus"));
            completeStatus = new LobbyCompleteStatusView(container.GetItemComponent<Transform>("completeStatus"));
            ShowPanel(null);
        }

        // A new tournament in focus (chosen in the list, or kept from the last scene) asks for its details.
        private void Update()
        {
            DWListTournamentTableResponse.DWTournamentTableInfo room = DWGlobal.Instance.RoomTourInfo;
            if (room == _shown)
                return;
            _shown = room;
            CancelRequest();
            ShowPanel(null);
            if (room == null)
                return;
            Model = new TouramentModel().Parse(room);
            _request = ValvanixAPI.doGetTourInfo(Model.Info.TId, DWGlobal.Instance.Cookie, OnTourInfoReceived);
        }

        private void OnTourInfoReceived(DWTourInfoResponse _result)
        {
            if (!_result.IsSuccess)
                return;

            Model.Info.ParseWithDetail(_result.Detail);
            Model.StatusModel = _result.Status;
            LobbyStatusView panel;
            switch (_result.Status.statusName)
            {
                case "Running":
                    Model.StatusDataInfo = new StatusRunDataInfo();
                    panel = runStatus;
                    break;
                case "Break":
                    Model.StatusDataInfo = new StatusBreakDataInfo();
                    panel = breakStatus;
                    break;
                case "Completed":
                    Model.StatusDataInfo = new StatusCompleteDataInfo();
                    panel = completeStatus;
                    break;
                default:
                    Model.StatusDataInfo = new StatusRegisterDataInfo();
                    panel = registerStatus;
                    break;
            }
            Model.StatusDataInfo.parse(Model.StatusModel, Model.Info);
            panel.UpdateData(Model.StatusDataInfo);
            ShowPanel(panel);
        }

        private void ShowPanel(LobbyStatusView panel)
        {
            foreach (LobbyStatusView view in new LobbyStatusView[] { registerStatus, runStatus, breakStatus, completeStatus })
                view.gameObject.SetActive(view == panel);
        }

        public override void OnDestroy()
        {
            CancelRequest();
        }

        private void CancelRequest()
        {
            if (_request != null && _request.State < HTTPRequestStates.Finished)
                _request.Abort();
            _request = null;
        }
    }
}

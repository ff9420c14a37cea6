/*
 * Shows, from inside a running game, a panel listing the other tables of the same game and lets
 * the player move to one of them. Show asks the game's controller for the room list, choosing
 * which controller type to cast to from DWGlobal.Instance.LobbyGameId. When a room list arrives as
 * an SFS array, OnLoadResource parses each entry into a TableIngameModel and keeps the full list.
 * OnReloadFilterResource then builds the displayed list without the current room, and without full
 * rooms when the toggle is on, and hands the count to the scroll view. The scroll view reports
 * cell creation, cell refresh and selection through OnNotification, and a selection calls the
 * controller's ChangeRoom with that row's room id.
 */
using System;
using System.Collections.Generic;
using Frameworks.MVC;
using DG.Tweening;
using Valvanix;
using Valvanix.Controller.Games.Ceme.Controller;
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using SmartFox;
using com.kleberswf.lib.core;
using CodeLib.Controller.Games.DominoQQ;
using CodeLib.Controller.Games.SuperTen;
using Valvanix.Controller.Games.NiuNiu.Controller;
using CodeLib.Controller.Games.PokerHoldem;
using Valvanix.Controller.Games.CemeKeliling.Controller;
using UnityEngine.UI;
using CodeLib.Controller.Games.PokerOmaha;
using Valvanix.Controller.Games.Chinese.Controller;
using CodeLib.Controller.Games.BlackJack;
using Valvanix.Controller.Games.QQSpirit.Controller;
using Valvanix.Controller.Games.PokerDice.Controller;
using CodeLib.Controller.Games.PokerRazz;
using Valvanix.Manager;
using Valvanix.Controller.Games.DominoKeliling.Controller;

namespace CodeLib.Controller.Common
{
    /// <summary>
    /// Table list in game.
    /// </summary>
    public class TableListInGame : UnityTransform
    {
        public Button btnClose;
        public Button btnShow;
        public Transform View;
        /// <summary>
        /// Private list widget resolved in InitTrans; its cell indices are positions in
        /// ListTableIngameModel, not in the unfiltered list.
        /// </summary>
        MVCSriaScroll scrollView;
        public Toggle togHideFull;
        public Transform headerScrollview;
        public Text headerScrollview_roomname;
        public Text headerScrollview_minbuy;
        public Text headerScrollview_blind;
        public Text headerScrollview_players;
        public Text headerScrollview_swap;
        /// <summary>
        /// Cast to a concrete game controller in Show and OnTableListSelected, so it must be of the
        /// type that matches LobbyGameId; a direct cast of a non-null object of another type throws
        /// InvalidCastException.
        /// </summary>
        public IBaseController controller { get; set; }
        /// <summary>
        /// Name of the table the player is sitting at; OnReloadFilterResource compares it to each
        /// room name after ToUpper on both sides, so letter case does not matter.
        /// </summary>
        public string currRoomName = "";
        /// <summary>
        /// Every room from the last OnLoadResource, kept so the hide-full toggle can refilter
        /// without a new server request.
        /// </summary>
        public List<TableIngameModel> ListTableIngameResource { get; set; }
        /// <summary>
        /// Rows actually shown after filtering; the scroll callbacks and GetTableIdClicked index
        /// into this list.
        /// </summary>
        public List<TableIngameModel> ListTableIngameModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeLib.Controller.Common.TableListInGame"/> class.
        /// </summary>
        /// <param name="transform">Transform.</param>
        /// <param name="_controller">Controller.</param>
        public TableListInGame(Transform transform, IBaseController _controller) : base(transform)
        {
            // Only stores the controller; the widgets and both lists are set up in InitTrans,
            // which must run before any other member is used.
            controller = _controller;
        }

        /// <summary>
        /// Inits the trans.
        /// </summary>
        /// <param name="transform">Transform.</param>
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            // Widgets are found by key in the prefab's ViewSerializableContainer, so these key
            // strings must match the names set on that container.
            ViewSerializableContainer containers = transform.GetComponent<ViewSerializableContainer>();
            View = containers.GetItemComponent<Transform>("View");

            scrollView = containers.GetItemComponent<MVCSriaScroll>("scrollView");
            btnShow = containers.GetItemComponent<Button>("btnShow");
            btnClose = containers.GetItemComponent<Button>("btnClose");
            togHideFull = containers.GetItemComponent<Toggle>("togHideFull");

            headerScrollview = containers.GetItemComponent<Transform>("header");
            // The column header has its own container, so its labels are looked up there rather
            // than on the panel root.
            ViewSerializableContainer containersTag = headerScrollview.GetComponent<ViewSerializableContainer>();
            headerScrollview_roomname = containersTag.GetItemComponent<Text>("roomName");
            headerScrollview_minbuy = containersTag.GetItemComponent<Text>("minBuy");
            headerScrollview_blind = containersTag.GetItemComponent<Text>("blind");
            headerScrollview_players = containersTag.GetItemComponent<Text>("players");
            headerScrollview_swap = containersTag.GetItemComponent<Text>("swap");

            btnShow.onClick.AddListener(Show);
            btnClose.onClick.AddListener(Hide);
            // Flipping the toggle refilters the data already held, via OnTogChange.
            togHideFull.onValueChanged.AddListener(OnTogChange);
            // Both lists start empty so that a toggle change or a refresh before any data arrives
            // sees zero rows instead of null.
            ListTableIngameResource = new List<TableIngameModel>();
            ListTableIngameModel = new List<TableIngameModel>();

            // The list is only offered on an SFS2X connection; Show checks again and hides the
            // button if the connection type differs at click time.
            if (Singleton<SmartfoxConnector>.Instance.ConnectionType != SFSInterface.SFS2X)
            {
                btnShow.gameObject.SetActive(false);
            }
        }

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Show this instance.
        /// </summary>
        public void Show()
        {
            // Same connection test as in InitTrans, repeated because Show can be reached from the
            // button listener.
            if (Singleton<SmartfoxConnector>.Instance.ConnectionType != SFSInterface.SFS2X)
            {
                btnShow.gameObject.SetActive(false);
                return;
            }
            View.gameObject.SetActive(true);
            if (View.gameObject.activeSelf == true)
            {
                // Only asks for the list; the rows appear later, when the room data is passed to
                // OnLoadResource. For a game id with no case here the panel opens but no request
                // is sent, and the null-conditional call only skips a null controller.
                switch (DWGlobal.Instance.LobbyGameId)
                {
                    case 1:
                        {
                            var ctrl = (DWPokerHoldemApplication)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 13:
                        {
                            var ctrl = (CodeLib.Controller.Games.PokerOmaha.DWPokerOmahaApplication)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 12:
                        {
                            var ctrl = (DWSuperTenApplication)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 2:
                        {
                            var ctrl = (DWDominoQQApplication)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 3:
                        {
                            var ctrl = (global::Valvanix.Controller.Games.Ceme.Controller.CemeGameController)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 4:
                        {
                            var ctrl = (global::Valvanix.Controller.Games.CemeKeliling.Controller.KelilingGameController)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 6:
                        {
                            var ctrl = (global::Valvanix.Controller.Games.Capsa.Controller.CapsaGameController)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 15:
                        {
                            var ctrl = (NiuNiuGameController)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 5:
                        {
                            var ctrl = (DWBlackJackApplication)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 16:
                        {
                            // This game fills the blind and swap columns with different data in
                            // parse (unit amount and an On/Off swap flag), so the header labels
                            // are switched to the localized STAKES and SWAP keys; they are not
                            // switched back afterwards.
                            var ctrl = (ChineseGameController)this.controller;
                            ctrl?.GetListRoom();
                            if (headerScrollview_blind)
                                headerScrollview_blind.text = DWLocalizationManager.GetString("STAKES");
                            if (headerScrollview_swap)
                                headerScrollview_swap.text = DWLocalizationManager.GetString("SWAP");
                        }
                        break;
                    case 17:
                        {
                            var ctrl = (QQSpiritGameController)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 18:
                        {
                            var ctrl = (PokerDiceGameController)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 19:
                        {
                            var ctrl = (CodeLib.Controller.Games.PokerRazz.DWPokerRazzApplication)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    case 20:
                        {
                            var ctrl = (DominoKelilingGameController)this.controller;
                            ctrl?.GetListRoom();
                        }
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Only stores the name; rows already shown are not refiltered until the next
        /// OnLoadResource or toggle change.
        /// </summary>
        public void SetCurrRoom(string name)
        {
            currRoomName = name;
        }

        /// <summary>
        /// Hide this instance.
        /// </summary>
        public void Hide()
        {
            // Hides the panel but keeps both lists, so reopening shows the old rows until Show's
            // request is answered.
            View.gameObject.SetActive(false);
        }

        /// <summary>
        /// Replaces the full list with a fresh one on each call, so rooms from an earlier response
        /// do not remain.
        /// </summary>
        public void OnLoadResource(ISFSArray sfsArray)
        {

            ListTableIngameResource = new List<TableIngameModel>();
            for (int i = 0; i < sfsArray.Count; i++)
            {
                var sfsObject = sfsArray.GetSFSObject(i);
                TableIngameModel t = new TableIngameModel();
                // parse fills and returns the same object, so t still refers to the instance
                // created just above.
                t = t.parse(sfsObject);
                ListTableIngameResource.Add(t);

            }
            OnReloadFilterResource(ListTableIngameResource);
        }

        /// <summary>
        /// Rebuilds the displayed list from the given list. Example: current room "Table A", rooms
        /// Table A 3/9, Table B 9/9 and Table C 2/9; with the toggle on only Table C remains, with
        /// it off Table B and Table C remain. The current room is always left out.
        /// </summary>
        public void OnReloadFilterResource(List<TableIngameModel> _listTableIngameResource)
        {
            ListTableIngameModel = new List<TableIngameModel>();

            for (int i = 0; i < _listTableIngameResource.Count; ++i)
            {
                bool isCurrentRoom = currRoomName.ToUpper() == _listTableIngameResource[i].roomName.ToUpper();
                // Full means the two counts are exactly equal; a count above the maximum is not
                // treated as full.
                bool isFull = _listTableIngameResource[i].playercount == _listTableIngameResource[i].playermax;
                if (isCurrentRoom == false && !(togHideFull.isOn && isFull))
                {
                    ListTableIngameModel.Add(_listTableIngameResource[i]);
                }
            }
            // Passes the new row count so the scroll view resizes to the filtered list and asks
            // for cell contents again through OnNotification.
            scrollView.UpdateCellData(ListTableIngameModel.Count, 0, false);
        }

        /// <summary>
        /// Dispatches scroll view events by name; p_data[0] is the cell and p_data[1] the row
        /// index, which must be a boxed int for the cast to work.
        /// </summary>
        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case "tablelistingame.tablelist@createcell":
                    OnTableItemCreated(p_data[0] as MVCSriaScrollItem);
                    break;
                case "tablelistingame.tablelist@updateContent":
                    OnTableItemUpdateContent(p_data[0] as MVCSriaScrollItem, (int)p_data[1]);
                    break;
                case "tablelistingame.tablelist@select":
                    OnTableListSelected(p_data[0] as MVCSriaScrollItem, (int)p_data[1]);
                    break;
            }
        }

        /// <summary>
        /// Index is a position in the filtered list; an index outside it throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetTableIdClicked(int index)
        {
            return ListTableIngameModel[index].roomID;
        }

        /// <summary>
        /// Runs once per pooled cell; it caches the Text widgets on the cell under fixed keys so
        /// that each refresh can fetch them without searching the hierarchy again.
        /// </summary>
        public void OnTableItemCreated(MVCSriaScrollItem cell)
        {
            ViewSerializableContainer containerItem = cell.root.GetComponent<ViewSerializableContainer>();
            Text roomName = containerItem.GetItemComponent<Text>("roomName");
            Text minbuy = containerItem.GetItemComponent<Text>("minBuy");
            Text blind = containerItem.GetItemComponent<Text>("blind");
            Text players = containerItem.GetItemComponent<Text>("players");
            Text swap = containerItem.GetItemComponent<Text>("swap");
            // Unity objects test false when missing, so a cell prefab without one of the columns
            // just leaves that key out.
            if (roomName) cell.AddComponent("roomName", roomName);
            if (minbuy) cell.AddComponent("minBuy", minbuy);
            if (blind) cell.AddComponent("blind", blind);
            if (players) cell.AddComponent("players", players);
            if (swap) cell.AddComponent("swap", swap);

            Button btn = containerItem.GetComponent<Button>();
            // A click on the cell root goes to cell.OnSelected, which leads to the select event
            // handled by OnTableListSelected.
            if (btn != null) btn.onClick.AddListener(cell.OnSelected);
        }

        /// <summary>
        /// Copies the model at index into the cached Text widgets of a reused cell; widgets that
        /// were not cached are skipped.
        /// </summary>
        private void OnTableItemUpdateContent(MVCSriaScrollItem cell, int index)
        {
            if (cell == null)
                return;

            Text roomName = cell.GetComponent<Text>("roomName");
            Text minbuy = cell.GetComponent<Text>("minBuy");
            Text blind = cell.GetComponent<Text>("blind");
            Text players = cell.GetComponent<Text>("players");
            Text swap = cell.GetComponent<Text>("swap");

            // With an empty list nothing is written, so the cell keeps whatever text it had
            // before.
            if (ListTableIngameModel.Count > 0 && ListTableIngameModel[index] != null)
            {
                TableIngameModel t = ListTableIngameModel[index];
                if (roomName) roomName.text = t.roomName;
                if (minbuy) minbuy.text = t.minBuy;
                if (blind) blind.text = t.blind;
                if (players) players.text = t.players;
                if (swap) swap.text = t.swap;
            }
        }

        /// <summary>
        /// Moves to the chosen table by passing that row's roomID to the current game's controller;
        /// a game id with no case does nothing.
        /// </summary>
        public void OnTableListSelected(MVCSriaScrollItem p_data, int index)
        {
            if (ListTableIngameModel.Count > 0 && ListTableIngameModel[index] != null)
            {
                switch (DWGlobal.Instance.LobbyGameId)
                {
                    case 1:
                        {
                            var ctrl = (DWPokerHoldemApplication)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 13:
                        {
                            var ctrl = (DWPokerOmahaApplication)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 12:
                        {
                            var ctrl = (DWSuperTenApplication)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 2:
                        {
                            var ctrl = (DWDominoQQApplication)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 3:
                        {
                            var ctrl = (global::Valvanix.Controller.Games.Ceme.Controller.CemeGameController)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 4:
                        {
                            var ctrl = (global::Valvanix.Controller.Games.CemeKeliling.Controller.KelilingGameController)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 6:
                        {
                            var ctrl = (global::Valvanix.Controller.Games.Capsa.Controller.CapsaGameController)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 15:
                        {
                            var ctrl = (NiuNiuGameController)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 16:
                        {
                            var ctrl = (ChineseGameController)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 17:
                        {
                            var ctrl = (QQSpiritGameController)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 18:
                        {
                            var ctrl = (PokerDiceGameController)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 19:
                        {
                            var ctrl = (DWPokerRazzApplication)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    case 20:
                        {
                            var ctrl = (DominoKelilingGameController)this.controller;
                            ctrl?.ChangeRoom(ListTableIngameModel[index].roomID);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The value passed in is not read; the filter reads togHideFull.isOn directly.
        /// </summary>
        public void OnTogChange(bool IsOn)
        {
            OnReloadFilterResource(ListTableIngameResource);
        }

        /// <summary>
        /// One room row. The display fields are strings already formatted for the columns, while
        /// playercount and playermax are kept as numbers for the full-room test.
        /// </summary>
        public class TableIngameModel
        {
            public int roomID { get; set; }
            public string roomName { get; set; }
            public string minBuy { get; set; }
            public string blind { get; set; }
            public string players { get; set; }
            public int playercount { get; set; }
            public int playermax { get; set; }
            public string swap { get; set; }

            /// <summary>
            /// Strings start empty so that columns a game never fills, such as swap for most games,
            /// show blank text rather than null.
            /// </summary>
            public TableIngameModel()
            {
                roomName = string.Empty;
                minBuy = string.Empty;
                blind = string.Empty;
                players = string.Empty;
                swap = string.Empty;
            }

            /// <summary>
            /// Reads the room using the key names of the current game, chosen by LobbyGameId.
            /// Example for games 1, 13 and 19: s_blinds 50 and b_blinds 100 give blind "50/100",
            /// players 3 and max_players 9 give players "3/9". For a game id with no case the
            /// display fields stay empty and roomID stays 0.
            /// </summary>
            public TableIngameModel parse(ISFSObject sfsObject)
            {
                switch (DWGlobal.Instance.LobbyGameId)
                {
                    case 1:
                    case 13:
                    case 19:
                        {
                            roomID = sfsObject.GetUnstableNumberInt32("id");
                            roomName = sfsObject.GetUtfString("room_name");
                            minBuy = sfsObject.GetUnstableNumberInt64("min_buy").ToString();
                            blind = $"{sfsObject.GetUnstableNumberInt64("s_blinds")}/{sfsObject.GetUnstableNumberInt64("b_blinds")}";
                            players = $"{sfsObject.GetUnstableNumberInt64("players")}/{sfsObject.GetUnstableNumberInt64("max_players")}";
                        }
                        break;
                    case 2:
                    case 12:
                    case 20:
                        {
                            roomID = sfsObject.GetUnstableNumberInt32("id");
                            roomName = sfsObject.GetUtfString("room_name");
                            minBuy = sfsObject.GetUnstableNumberInt64("min_buy").ToString();
                            blind = $"{sfsObject.GetUnstableNumberInt64("blind")}";
                            players = $"{sfsObject.GetUnstableNumberInt64("players")}/{sfsObject.GetUnstableNumberInt64("max_players")}";
                        }
                        break;
                    case 3:
                    case 4:
                    case 5:
                        {
                            // These games send the room id under table_id rather than id, and the
                            // blind column shows the minimum dealer amount.
                            roomID = sfsObject.GetUnstableNumberInt32("table_id");
                            roomName = sfsObject.GetUtfString("room_name");
                            minBuy = sfsObject.GetUnstableNumberInt64("min_buy").ToString();
                            blind = $"{sfsObject.GetUnstableNumberInt64("min_dealer")}";
                            players = $"{sfsObject.GetUnstableNumberInt64("players")}/{sfsObject.GetUnstableNumberInt64("max_players")}";
                        }
                        break;
                    case 6:
                    case 15:
                        {
                            roomID = sfsObject.GetUnstableNumberInt32("id");
                            roomName = sfsObject.GetUtfString("room_name");
                            // Here the min-buy column holds min_bet instead of min_buy.
                            minBuy = sfsObject.GetUnstableNumberInt64("min_bet").ToString();
                            blind = $"{sfsObject.GetUnstableNumberInt64("min_dealer")}";
                            players = $"{sfsObject.GetUnstableNumberInt64("players")}/{sfsObject.GetUnstableNumberInt64("max_players")}";
                        }
                        break;
                    case 16:
                        {
                            roomID = sfsObject.GetUnstableNumberInt32("id");
                            roomName = sfsObject.GetUtfString("room_name");
                            // For this game the min-buy column holds min_player and the blind
                            // column holds unit_amount, matching the STAKES header set in Show.
                            minBuy = sfsObject.GetUnstableNumberInt64("min_player").ToString();
                            blind = $"{sfsObject.GetUnstableNumberInt64("unit_amount")}";
                            players = $"{sfsObject.GetUnstableNumberInt64("players")}/{sfsObject.GetUnstableNumberInt64("max_players")}";
                            // The swap column shows the localized On or Off text from the boolean
                            // swap flag.
                            swap = sfsObject.GetBool("swap") ?
                                DWLocalizationManager.GetString("On") :
                                DWLocalizationManager.GetString("Off");
                        }
                        break;
                    case 17:
                        {
                            roomID = sfsObject.GetUnstableNumberInt32("table_id");
                            roomName = sfsObject.GetUtfString("room_name");
                            minBuy = sfsObject.GetUnstableNumberInt64("min_buy").ToString();
                            blind = $"{sfsObject.GetUnstableNumberInt64("min_dealer")}";
                            players = $"{sfsObject.GetUnstableNumberInt64("players")}/{sfsObject.GetUnstableNumberInt64("max_players")}";
                            // The swap column is reused to show the dealer mode: localized fixed
                            // or rotate, from the fixed_dealer flag.
                            swap = sfsObject.GetBool("fixed_dealer") ?
                                DWLocalizationManager.GetString("fixed") :
                                DWLocalizationManager.GetString("rotate");
                        }
                        break;
                    case 18:
                        {
                            roomID = sfsObject.GetUnstableNumberInt32("table_id");
                            roomName = sfsObject.GetUtfString("room_name");
                            // Min buy is derived as twice the ante: ante 500 gives min buy "1000"
                            // and blind "500".
                            minBuy = $"{sfsObject.GetUnstableNumberInt64("ante") * 2}";
                            blind = $"{sfsObject.GetUnstableNumberInt64("ante")}";
                            players = $"{sfsObject.GetUnstableNumberInt64("players")}/{sfsObject.GetUnstableNumberInt64("max_players")}";
                        }
                        break;
                    default:
                        break;
                }
                // Read again as Int32 for every game, including unmatched ids, because
                // OnReloadFilterResource compares these numbers rather than the formatted players
                // string.
                playercount = sfsObject.GetUnstableNumberInt32("players");
                playermax = sfsObject.GetUnstableNumberInt32("max_players");

                // Returns the same instance so the caller can assign the parsed result directly.
                return this;
            }
        }
    }
}

// Own scene root of the tournament poker table (scene_poker_tournament): model, view and 2X controller on the tournament's server; after Omaha's, with blind levels, breaks, rank and sit-out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeLib.Controller.Lobby.Model.Model;
using CodeLib.Controller.Lobby.Model.View;
using Valvanix;
using Valvanix.API.Response;
using Valvanix.Controller;
using Valvanix.Games.PokerTournament.Network;
using Valvanix.Manager;
using Valvanix.View;
using DG.Tweening;
using Frameworks.Casino;
using Ralnerex.UI;
using UnityEngine;

namespace CodeLib.Controller.Lobby.Model
{
	public class DWPokerTournamentApplication : UnityTransform, IBaseController
	{
		public const string NOTIFY_PREBET_CHECK_OR_FOLD = "preAction.CheckOrFold@change";

		public const string NOTIFY_PREBET_CHECK = "preAction.Check@change";

		public const string NOTIFY_PREBET_CALL_ANY = "preAction.CallAny@change";

		public const string NOTIFY_PREBET_CALL = "preAction.Call@change";

		public const string NOTIFY_SEAT_CLICKED = "seat@click";

		public const string NOTIFY_GLOBAL_JACKPOT_TOGGLE = "view.globaljackpot@change";

		public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";

		public const string NOTIFY_ACTION_CHECK_OR_CALL_CLICKED = "action.CheckOrCall@click";

		public const string NOTIFY_ACTION_RAISE_CLICKED = "action.Raise@click";

		public const string NOTIFY_ACTION_FOLD_CLICKED = "action.Fold@click";

		public const string NOTIFY_ACTION_RAISE_CONFIRMED = "action.RaiseOption@confirmed";

		public const string NOTIFY_ACTION_QUICK_BUY_CONFIRMED = "action.quickBuy@confirmed";

		public const string NOTIFY_MENU_LOBBY_CLICKED = "menu_ExitToLobby@click";

		public const string NOTIFY_MENU_STANDUP_CLICKED = "menu_StandUp@click";

		public const string NOTIFY_MENU_SOUND_TOGGLE = "menu_Sound@change";

		public const string NOTIFY_MENU_HISTORY_CLICKED = "menu_History@click";

		public const string NOTIFY_MENU_CHAT_CONFIRMED = "menu_Chat@confirmed";

		public const string NOTIFY_TUTORIAL_CLICK = "menu_Tutorial@click";

		public const string NOTIFY_EMOTICONS_CLICK = "menu_Emoticon@click";

		public const string NOTIFY_SLIDERCASHDIALOG_DOWN = "cash.sliderhandle@down";

		public const string NOTIFY_ROOM_INFOS_CLICK = "info_Room@click";

		public const string NOTIFY_EMOTICON_SELECT = "sticker@click";

		public const string NOTIFY_MENU_SITOUT_CLICKED = "menu_SitOut@click";

		public const string NOTIFY_SIT_BACK_CLICKED = "sitAction.SitBack@click";

		public const string POOL_NAME = "PokerTournament";

		public Coroutine Corou_Ping = null;

		private bool[] isTweens = new bool[5];

		private int _seatNoDealer = -1;

		public bool m_completeDealCard = false;

		private int _requestTakeSeatId;

		private Coroutine coroutShowMeHoleCard = null;

		public Coroutine TimeOutAction = null;

		public DWPokerTournamentModel Model { get; private set; }

		public DWPokerTournamentView View { get; private set; }

		public DWPokerTournamentShuffleCardView ShuffleCardView => View.m_shuffleCardView;

		public DWListTableResponse.DWPokerTournamentTableInfo TableInfo { get; private set; }

		public DWPokerTournamentControllerInterface NetworkController { get; private set; }

		public DWListTournamentTableResponse.DWTournamentTableInfo TourInfo { get; private set; }

		public bool IsRequestingSeat { get; private set; }

		public override void InitTrans(Transform _transform)
		{
			base.InitTrans(_transform);
			MonoBehaviour = _transform.GetComponent<EmptyBehaviour>();
			if (MonoBehaviour == null)
				MonoBehaviour = _transform.gameObject.AddComponent<EmptyBehaviour>();
		}

		public override void Awake()
		{
			// create model
			Model = new DWPokerTournamentModel(this);

			// create view
			View = new DWPokerTournamentView(this, transform);
			AddChild(View);

			base.Awake();

			OnSceneLoaded();

		}

		public override void Start()
		{
			base.Start();

			NetworkController.Joined();

			MonoBehaviour.StartCoroutine(IntervalPing());

			if (Corou_Ping != null)
			{
				MonoBehaviour.StopCoroutine(Corou_Ping);
			}

			Corou_Ping = MonoBehaviour.StartCoroutine(PingUpdate());
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			if (NetworkController != null) ((SmartFox.SmartFoxController) NetworkController).OnDestroy();
			MonoBehaviour.StopAllCoroutines();

			UIManage.Instance.StoptExtendSession();
		}

		private IEnumerator PingUpdate()
		{
			while (true)
			{
				var ping = new Ping("172.217.27.46");
				var TimeOut = 0f;
				while (!ping.isDone && TimeOut < 5f)
				{
					TimeOut += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}

				if (ping.isDone)
				{
					View.SetPing(ping.time);
						ping.DestroyPing();
				}

				yield return new WaitForSeconds(5f);
			}
		}

		private IEnumerator IntervalPing()
		{
			while (true)
			{
				NetworkController.Ping();
				yield return new WaitForSeconds(60f);
			}
		}

		public DWPokerTournamentSeatModel GetSeatById(int seatNo)
		{
			if (seatNo - 1 < 0 || Model.seats.Count < seatNo)
			{
				DW.Error(string.Format("GetSeatById crash : Model.seats.Count:{0},{1}", Model.seats.Count,
					seatNo - 1));
			}
			return Model.seats[seatNo - 1];
		}

		private void OnSceneLoaded()
		{
			TableInfo = DWGlobal.Instance.Table as DWListTableResponse.DWPokerTournamentTableInfo;
			TourInfo = DWGlobal.Instance.RoomTourInfo;

			// the tournament's own server (from the tournament lobby); Hold'em's 2X zone
			if (TourInfo != null && !string.IsNullOrEmpty(TourInfo.IPTour))
			{
				com.kleberswf.lib.core.Singleton<SmartFox.SmartfoxConnector>.Instance.Connect(SmartFox.SFSInterface.V2X, TourInfo.IPTour, TourInfo.PortTour,
					"holdempoker", DWGlobal.Instance.UserId, DWGlobal.Instance.Cookie);
			}

			if (com.kleberswf.lib.core.Singleton<SmartFox.SmartfoxConnector>.Instance.ConnectionType == SmartFox.SFSInterface.V2X)
			{
				NetworkController = new DWPokerTournamentNetworkController2X(this);
			}
            else 
            {
                DW.Error( $"Unsupported connection type!" );
				UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, (cb) =>
					{
						GoToLobby();
					},
				     null, "General");
				return;
			}

			// show loading
			UIManage.IsLoadingModelVisible = true;


			// update seat 
			CheckAvailableSeat();

			// clear round
			ClearHand();
			ClearWinners();
			ClearCurrentTurn();
			ClearTimer();

			// action
			View.ActiveActionBG = false;
			View.ActiveActionGroup = false;
			View.ActiveBuyJackPotGroup = false;
			View.UpdateGlobalJackpot(0, true);
			View.UpdateGlobalJackpotPayrate(string.Empty);

			View.CardRankWinValue = "";

			View.HideCashDialog();

			// hide history
			View.ActiveHistoryDialog = false;

			// card rank
			View.UpdateCardRankProgress();

			View.ActiveStandUpButton = false;

			// jackpot
			View.UpdateBuyJackpot(0f);
			View.IsBuyJackpot = false;
			View.TurnONOFFSound = DWSoundLoader.GetSoundMuted();

			IsRequestExitToLobby = false;

			IsGameRunning = false;


			if (TableInfo != null)
			{
				// default
				Model.minBuy = TableInfo.MinBuy;
				Model.maxBuy = TableInfo.MaxBuy;
				Model.anteBlind = TableInfo.Ante;
				UpdateMaxPlayer(TableInfo.MaxPlayerCount);

				var betTypeMsg = TableInfo.IsFast ? " - FAST" : "";
				var roomInfo = string.Format("{0} \n<color=yellow>{1}/{2}</color>\n({3}/{4})", TableInfo.TableName.ToUpper() + betTypeMsg,
					TableInfo.SmallBlind.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
					TableInfo.BigBlind.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
					TableInfo.MinBuy.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"),
					TableInfo.MaxBuy.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"));
				UpdateRoomName(roomInfo);
			}
			else if (TourInfo != null)
			{
				UpdateRoomName(TourInfo.TableName.ToUpper());
			}
			View.UserName = DWGlobal.Instance.UserId;
			View.ActiveSitAction = false;
			View.ActiveNextLevelEffect = false;
			View.ActiveChangeRoomEffect = false;
			View.ActiveBreakTime = false;
			View.ActiveWaitingDialog = false;

			foreach (var player in Model.seats)
			{
				player.SeatViewActive = false;
				player.PlayerViewActive = false;
			}

			UIManage.Instance.StartExtendSession();
		}

		public void OnNotification(String p_event, object p_target, params object[] p_data)
		{
			switch (p_event)
			{
				case NOTIFY_SEAT_CLICKED:
					OnSeatClicked((int)p_data[0]);
					break;
				case NOTIFY_MENU_STANDUP_CLICKED:
					OnStandUpClicked();
					break;
				case NOTIFY_MENU_LOBBY_CLICKED:
					RequestExitToLobby();
					break;
				case NOTIFY_ACTION_CHECK_OR_CALL_CLICKED:
					CheckOrCall();
					break;
				case NOTIFY_ACTION_RAISE_CLICKED:
					break;
				case NOTIFY_ACTION_RAISE_CONFIRMED:
					var amount = (double)p_data[0];
					BetOrRaise(amount);
					break;
				case NOTIFY_ACTION_FOLD_CLICKED:
					Fold();
					break;
				case NOTIFY_BUY_JACKPOT_CLICKED:
					var isBuyJackpot = View.IsBuyJackpot;
					var buyId = View.BuyJackpotId;
					var buyPrice = 0d;
					if (isBuyJackpot && Model.buyJackPotPrice != null && buyId <= Model.buyJackPotPrice.Length)
					{
						buyPrice = Model.buyJackPotPrice[buyId - 1];
					}

					BuyJackpot(isBuyJackpot, buyPrice);
					break;

				case NOTIFY_MENU_SOUND_TOGGLE:
					var isSoundOn = View.TurnONOFFSound;
					DWSoundLoader.SetSoundMute(isSoundOn);
					DWSettings.Instance.SetConfigureInfo(SettingName.BGM, (!isSoundOn).ToString());
					DWSettings.Instance.SaveAllSetting();
					break;

				case NOTIFY_MENU_HISTORY_CLICKED:
					View.ActiveHistoryDialog = true;
					break;

				case NOTIFY_MENU_CHAT_CONFIRMED:
					var message = (String)p_data[0];
					SendChat(message);
					break;

				case NOTIFY_EMOTICONS_CLICK:
					View.ShowEmoticonDialog();
					break;

				case NOTIFY_EMOTICON_SELECT:
					if (NetworkController != null && com.kleberswf.lib.core.Singleton<SmartFox.SmartfoxConnector>.Instance.ConnectionType == SmartFox.SFSInterface.V2X)
					{
						((DWPokerTournamentNetworkController2X)NetworkController).SendEmo((string)p_data[0]);
					}

					break;

				case NOTIFY_MENU_SITOUT_CLICKED:
					if (Model.IsMePlaying && !Model.IsMeSitOut) NetworkController.SendSitOut(true);
					break;
				case NOTIFY_SIT_BACK_CLICKED:
					if (Model.IsMeSitOut) NetworkController.SendSitOut(false);
					break;
				case NOTIFY_TUTORIAL_CLICK:
					OnTutorialRequest();
					break;
				
				case NOTIFY_SLIDERCASHDIALOG_DOWN:
					View.m_cashDialogView.KeyBoard.reset();
					View.m_cashDialogView.KeyBoard.gameObject.SetActive(false);
					break;

				case  NOTIFY_ROOM_INFOS_CLICK:
					break;
			}
		}

		public void SendChat(string message)
		{
			NetworkController.SendChat(message);
		}


		public void ShowCommunityCard(STCard.STCardData[] _cards)
		{
			if (_cards == null || _cards.Length == 0) return;
			for (var i = 0; i < _cards.Length; i++)
			{
				if (isTweens[i])
					continue;
				isTweens[i] = true;

				if (i >= View.CommunityCards.Length) return;
				var comCard = View.CommunityCards[i];

				if (!comCard.gameObject.activeSelf || comCard.IsDummy)
					ShowCommunityCard(i, _cards[i].rank, _cards[i].suit);
			}
		}

		private void OnTutorialRequest()
		{
			var lcode = DWLocalizationManager.GetCurrentLanguageCode();
			lcode = lcode == "ko" ? "kr" : lcode;
			var lang = "poker";
			var Help = $"{DWGlobal.Instance.ApplicationInfo.TutorialLink}?lang={lcode}&t={Time.timeSinceLevelLoad}#{lang}";
			DW.Utils.OpenWebView(Help);
		}

		#region Controller Update

		public bool IsGameRunning { get; set; }



		public bool IsRequestExitToLobby { get; private set; }

		public bool IsExitToLobbyRunning
		{
			get;
			set;
		}

		public void RequestExitToLobby()
		{
			if (IsGameRunning && Model.IsMePlaying)
			{
				UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
					UIMessageDialogActionStyle.Ok);
			}
			else
			{
				if (IsRequestExitToLobby) return;
				IsRequestExitToLobby = true;
				IsExitToLobbyRunning = true;

				var connector = (SmartFox.SmartFoxController) NetworkController;
				if (connector == null || !connector.IsValid)
				{
					GoToLobby();
				}
				else
				{
					if (Model.IsMePlaying)
					{
						NetworkController.SendStandUp();
					}
					NetworkController.GoToLobby();
					UIManage.IsLoadingModelVisible = true;
				}
			}
		}

		public void GoToLobby()
		{
			var balance = Model.balance + Model.MeChips;
			DWGlobal.Instance.Balance = balance;

			if (com.kleberswf.lib.core.Singleton<DWSceneManager>.Instance != null) DWSceneManager.LoadLevel("scene_lobby_tournament");
			UIManage.IsLoadingModelVisible = false;
		}

		public void UpdateGameNo(int _gameNo)
		{
			View.UpdateGameNo(_gameNo);
		}

		public void UpdateRoomName(string _tableName)
		{
			View.UpdateRoomName(_tableName);
		}

		public void UpdateDealerButtonPosition(int seatNo)
		{
			var player = View.GetPlayerView(seatNo);
			if (player != null)
			{
				View.UpdateDealerButtonPosition(player.DealerButtonPosition);
				_seatNoDealer = seatNo;
			}
		}

		public void UpdateBuyJackpotPrice(double[] buyJackpotPrice = null)
		{
			if (buyJackpotPrice == null) buyJackpotPrice = new double[0];
			Model.buyJackPotPrice = buyJackpotPrice;
			View.UpdateBuyJackpotPrice(buyJackpotPrice);
		}

		public void UpdateAnteBlind(double ante)
		{
			Model.anteBlind = ante;
		}

		public void UpdateMaxPlayer(int maxPlayer)
		{
			Model.maxPlayer = maxPlayer;
			View.UpdateMaxPlayer(maxPlayer);

			foreach (var seat in Model.seats)
			{
				seat.SeatViewActive = !seat.PlayerViewActive;
			}
		}

		/// <summary>
		/// The small blind
		/// </summary>
		/// <param name="smallBlind">Amount</param>
		internal void UpdateSmallBlind(double smallBlind)
		{
			Model.smallBlind = smallBlind;
		}

		/// <summary>
		/// The big blind
		/// </summary>
		/// <param name="bigBlind">Amount</param>
		public void UpdateBigBlind(double bigBlind)
		{
			Model.bigBlind = bigBlind;
		}

		/// <summary>
		/// The time for betting
		/// </summary>
		/// <param name="betTime">Amount</param>
		public void UpdateBetTime(float betTime)
		{
			Model.timer = betTime;
		}

		/// <summary>
		/// The balance of player
		/// </summary>
		/// <param name="balance">Amount</param>
		public void UpdateUserBalance(double balance)
		{
			Model.balance = balance;
		}

		/// <summary>
		/// The Jackpot value
		/// </summary>
		/// <param name="amount">Amount</param>
		public void UpdateGlobalJackpot(double amount)
		{
			Model.globalJackpot = amount;
			View.UpdateGlobalJackpot(amount);
		}

		public void UpdateMaxBuy(double _maxBuy)
		{
			Model.maxBuy = _maxBuy;
		}

		public void UpdateMinBuy(double _minBuy)
		{
			Model.minBuy = _minBuy;
		}

		public void UpdateCardRankProgress(int _handType = -999, STCard.STCardData[] _cards = null)
		{
			View.UpdateCardRankProgress(_handType, _cards);
		}

		public void SetPlayerBuyIn(int seatNo, double buyInAmount, bool tween = true)
		{
			var model = GetSeatById(seatNo);
			var playerView = View.GetPlayerView(seatNo);
			if (playerView != null)
			{
				model.chips = Math.Max(0, buyInAmount);
				playerView.SetBuyIn(model.chips, tween);
			}
		}

		public void DistributeHoleCards(string[] userIds)
		{
			var playerModels = Model.seats;
			var seatIds = new Dictionary<int, STCard.STCardData[]>();
			foreach (var player in playerModels)
			{
				if (player.PlayerViewActive && player.chips > 0 && Array.IndexOf(userIds, player.userId) >= 0)
				{
					seatIds.Add(player.seatNo, new STCard.STCardData[2]);
				}
			}

			m_completeDealCard = false;
			ShuffleCardView.ToDealCards(seatIds, () => { m_completeDealCard = true; });
			DWSoundLoader.PlaySound("shuffle");
		}

		public void DistributeHoleCards(Dictionary<int, STCard.STCardData[]> _seatDatas, List<int> seatsNo)
		{
			if (_seatDatas == null || _seatDatas.Count <= 0) return;

			DWSoundLoader.PlaySound("shuffle");

			foreach (var p in _seatDatas)
			{
				var seat = GetSeatById(p.Key);
				foreach (var cardHand in p.Value) if (cardHand != null) seat.AddHole(cardHand);
			}
			foreach (var player in Model.seats)
			{
				if (seatsNo.Contains(player.seatNo) && player.PlayerViewActive && player.chips > 0 && !_seatDatas.ContainsKey(player.seatNo))
				{
					_seatDatas.Add(player.seatNo, new STCard.STCardData[2]);
				}
			}

			m_completeDealCard = false;
			ShuffleCardView.ToDealCards(_seatDatas, () => { m_completeDealCard = true; });
		}

		public void ResetActStatus(bool resetInHandPlaying = false)
		{
			for (var i = 0; i < Model.seats.Count; i++)
			{
				var player = Model.seats[i];
				if (player.status == DWPokerTournamentSeatModel.StatusEnum.Empty)
				    continue;

				if (resetInHandPlaying)
				{
					switch (player.status)
					{
						case DWPokerTournamentSeatModel.StatusEnum.Waiting:
							continue;
						default:
							break;
					}
				}

				player.status = DWPokerTournamentSeatModel.StatusEnum.Playing;
				var player_view = View.GetPlayerView(player.seatNo);
				player_view.ResetActStatus();
			}
		}

		public void ShowDefaultWinner(int seatId, double winAmount, double feeAmount)
		{
			MonoBehaviour.StartCoroutine(doFoldPotCollectAndWinner(seatId, winAmount, feeAmount));
		}

		IEnumerator doFoldPotCollectAndWinner(int seatId, double winAmount, double feeAmount)
		{
			CollectPostChips(1);
			yield return new WaitForSeconds(1.5f);
			MakePot(1, 0);
			ShowWinner(1, seatId, double.MaxValue, winAmount, feeAmount);

			// Capture screen shot
			if (com.kleberswf.lib.core.Singleton<SmartFox.SmartfoxConnector>.Instance.ConnectionType == SmartFox.SFSInterface.V1X)
				CaptureScreenShot(1f);

			var _model = GetSeatById(seatId);
			var _player = _model.PlayerView;
			for (var potId = 2; potId <= Model.pots.Count; potId++)
			{
				var _potView = View.GetPot(potId);
				MakePot(potId, 0);

				_potView.setMoveTime(1f);
				_potView.setDelayTime(0.06f);
				_potView.updateEndOffSet(new Vector3(10, 10));
				_potView.MoveChipsAndDespawn(_potView.transform, _player.transform, double.MaxValue, _potView.getChipsCount());

				Model.UpdatePot(potId, 0);
			}
		}

		public void ShowLoser(int seatId, STCard.STCardData[] holeCards)
		{
			var model = GetSeatById(seatId);
			for (var i = 0; i < holeCards.Length; i++)
			{
				model.AddHole(holeCards[i]);
			}
			var playerView = model.PlayerView;
			playerView.ShowCards(playerView.HoleCards, holeCards, true);
		}

		public void ShowMeHoleCards(int seatId, STCard.STCardData[] holeCards)
		{
			if (coroutShowMeHoleCard != null) MonoBehaviour.StopCoroutine(coroutShowMeHoleCard);
			coroutShowMeHoleCard = MonoBehaviour.StartCoroutine(_ShowMeHoleCards(seatId, holeCards));
		}

		public void StopCoroutShowMeHoleCard()
		{
			if (coroutShowMeHoleCard != null) MonoBehaviour.StopCoroutine(coroutShowMeHoleCard);
		}

		private IEnumerator _ShowMeHoleCards(int seatId, STCard.STCardData[] holeCards)
		{
			while (!m_completeDealCard)
				yield return null;
			yield return new WaitForSeconds(0.3f);
			ShowPlayerHoleCards(seatId, holeCards);
		}

		public void ShowPlayerHoleCards(int seatId, STCard.STCardData[] holeCards)
		{
			var model = GetSeatById(seatId);
			for (var i = 0; i < holeCards.Length; i++)
			{
				model.AddHole(holeCards[i]);
			}
			var playerView = model.PlayerView;
			playerView.ShowCards(playerView.HoleCards, holeCards, false);
		}

		public void ShowFlopCards(STCard.STCardRank rank1, STCard.STCardSuit suit1, STCard.STCardRank rank2, STCard.STCardSuit suit2,
			STCard.STCardRank rank3, STCard.STCardSuit suit3)
		{
			ShowCommunityCard(0, rank1, suit1);
			ShowCommunityCard(1, rank2, suit2);
			ShowCommunityCard(2, rank3, suit3);
		}

		public void ShowTurnCard(STCard.STCardRank rank, STCard.STCardSuit suit)
		{
			ShowCommunityCard(3, rank, suit);
		}

		public void ShowRiverCard(STCard.STCardRank v1, STCard.STCardSuit s1)
		{
			ShowCommunityCard(4, v1, s1);
		}

		public void ShowCommunityCard(int cardIdx, STCard.STCardRank rank, STCard.STCardSuit suit)
		{
			var delay = 0;
			var isCardDummy = View.CommunityCards[0].IsDummy;
			var index = isCardDummy ? cardIdx + 1 : 1;

			var _c1 = View.CommunityCards[cardIdx];

			_c1.gameObject.SetActive(true);
			_c1.IsDummy = true;
			_c1.ShowDummy();

			var cardFlip = _c1.GetComponent<STCardFlip>();
			if (cardFlip != null)
			{
				cardFlip.setDelay(delay * index);
			}
			_c1.ChangeCard(suit, rank);
			_c1.ShowOriginalCard();
		}

		public void ShowWinner(int potId, int seatId, double potAmount, double winAmount, double feeAmount,
			STCard.STCardData[] holeCards = null)
		{
			var potView = View.GetPot(potId);
			var model = GetSeatById(seatId);
			var playerView = model.PlayerView;
			var playerChipStack = playerView.PlayerChipStack;
			playerChipStack.ChangeAmount(0);

			// move chips back to player
			var remainPot = Math.Max(0, potView.Chips - potAmount);
			potView.setMoveTime(1f);
			potView.setDelayTime(0.06f);
			potView.updateEndOffSet(new Vector3(10, 10));
			potView.MoveChipsAndDespawn(potView.transform, playerView.transform, potAmount, potView.getChipsCount());

			model.balance += winAmount;
			model.chips += winAmount;
			Model.UpdatePot(potId, remainPot);
			playerView.SetBuyIn(model.chips, true);
			playerView.ShowWinner(winAmount, feeAmount, holeCards);

			DWSoundLoader.PlaySound("chips_winner");

			var logFee = feeAmount > 0
				? $"<color=#FBFD43FF>({feeAmount})</color>"
				: "";

		}


		public void ShowRefundWinner(int seatId, int potId, double winAmount)
		{
			CollectPostChips(potId);
			Model.UpdatePot(potId, 0);

			var potView = View.GetPot(potId);
			var model = GetSeatById(seatId);
			var playerView = model.PlayerView;

			potView.setMoveTime(1f);
			potView.setDelayTime(0.06f);
			potView.updateEndOffSet(new Vector3(10, 10));
			potView.MoveChipsAndDespawn(potView.transform, playerView.transform, model.chips + winAmount,
				potView.getChipsCount());
			playerView.SetBuyIn(model.chips + winAmount, true);
		}

		public void ClearPlayersCall()
		{
			for (var i = 0; i < Model.seats.Count; i++)
			{
				Model.seats[i].callChips = 0f;
			}
		}

		public void CollectPostChips(int potId)
		{
			var potView = View.GetPot(potId);

			for (var i = 0; i < View.Players.Count; i++)
			{
				var player = View.Players[i];
				var _playerChip = player.PlayerChipStack;
				if (_playerChip.Chips <= 0) continue;

				double prechips = _playerChip.Chips;
				_playerChip.ChangeAmount(0, true);
				_playerChip.MoveChipsAndDespawn(_playerChip.transform, potView.transform, prechips,
					_playerChip.getChipsCount());
				DWSoundLoader.PlaySound("chips_winner");
			}
		}

		public void MakePot(int potId, double amount)
		{
			Model.SetPot(potId, amount);
			var potView = View.GetPot(potId);
			if (potView.Chips != amount)
				potView.ChangeAmount(amount);

			Model.totalPot += amount;
			Model.currentPotAmount = 0;
			Model.raisedChipAmount = 0;
		}

		public void HighlightCommunityCards(STCard.STCardData[] cards)
		{
			View.HighlightCommunityCards(cards);
		}

		public void HighlightWinnerCards(int seatNo, STCard.STCardData[] cards)
		{
			var model = GetSeatById(seatNo);
			var playerView = model.PlayerView;
			if (model.IsEmpty) return;

			View.HighlightPlayerCard(playerView.HoleCards, cards);
		}

		public void ClearWinners()
		{
			foreach (var m in Model.seats)
			{
				if (m.PlayerView != null)
					m.PlayerView.HideWinner();
			}
		}

		public void CaptureScreenShot(float _delayTime = 0f)
		{
			MonoBehaviour.StartCoroutine(_CaptureScreenShot(_delayTime));
		}

		public IEnumerator _CaptureScreenShot(float _delayTime = 0f)
		{
			yield return new WaitForSeconds(_delayTime);
			View.ActiveHistoryDialog = false;

			if (Model.IsMePlaying)
			{
				View.CaptureScreenShot();
			}
		}


		public void ClearHand()
		{
			ClearCurrentTurn();


			Model.ClearPots();
			Model.totalPot = 0;

			for (var i = 0; i < View.Pots.Length; i++)
			{
				View.Pots[i].ChangeAmount(0);
				// give offset to pot.
				View.Pots[i].updateEndOffSet(Vector3.zero);
			}


			for (var i = 0; i < Model.seats.Count; i++)
			{
				var model = Model.seats[i];
				model.callChips = 0;
				model.status = model.IsEmpty ? DWPokerTournamentSeatModel.StatusEnum.Empty : DWPokerTournamentSeatModel.StatusEnum.Waiting;
				model.ClearHoles();

				if (model.IsEmpty)
					continue;

				var playerView = View.GetPlayerView(model.seatNo);
				if (playerView != null)
				{
					if (playerView.PlayerChipStack)
						playerView.PlayerChipStack.ChangeAmount(0f, true);
					playerView.HideCards(View.DummySprite);
					playerView.ResetActStatus();
				}
			}

			// make community cards hidden
			foreach (var card in View.CommunityCards)
			{
				card.IsDummy = true;
				card.gameObject.SetActive(false);
			}

			m_completeDealCard = false;

			View.CardRankWinValue = "";
			View.UpdateCardRankProgress();

			View.HighlightCommunityCardsReset();

			View.PrebetResetAction();


			for (var index = 0; index < isTweens.Length; index++)
			{
				isTweens[index] = false;
			}
		}

		public void Stand(int seatId, string userId)
		{
			var model = GetSeatById(seatId);
			if (model == null || String.IsNullOrEmpty(userId) || model.IsEmpty)
				return;

			if (!userId.Equals(model.userId, StringComparison.CurrentCultureIgnoreCase))
				return;

			if (model.IsMe)
			{
				UIManage.IsLoadingModelVisible = false;
				View.IsBuyJackpot = false;

				var playerView = View.GetPlayerView(seatId);
				playerView.HideCards(View.DummySprite);
			}

			model.userId = string.Empty;
			model.userName = string.Empty;
			model.chips = 0f;
			model.callChips = 0f;
			model.balance = 0f;
			model.status = DWPokerTournamentSeatModel.StatusEnum.Empty;
			model.PlayerView.ActivemBorderMe = false;
			if (model.IsMe)
			{
				model.PlayerView.ActiveTurnEffect = false;
			}
			else
			{
				model.PlayerView.ActiveEnemyTurnEffect = false;
			}
			model.SeatViewActive = true;
			model.PlayerViewActive = false;

			CheckAvailableSeat();
			UpdatePlayerMeAction();
		}

		public void ClearTimer()
		{
			for (var i = 0; i < Model.seats.Count; i++)
			{
				View.Players[i].StopNewTimer();
			}
		}

		public void ClearCurrentTurn()
		{
			for (var i = 0; i < Model.seats.Count; i++)
			{
				if (Model.seats[i].isTurn)
				{
					Model.seats[i].isTurn = false;
					View.Players[i].StopNewTimer();
					if (Model.seats[i].IsMe)
					{
						View.Players[i].ActiveTurnEffect = false;
					}
					else
					{
						View.Players[i].ActiveEnemyTurnEffect = false;
					}
					break;
				}
			}

			UpdatePlayerMeAction();
		}

		public void MakeTurn(int seatNo, float timer = 0)
		{
			if (timer <= 0) timer = Model.timer;

			StopTimeOutAction();

			for (var i = 0; i < Model.seats.Count; i++)
			{
				if (Model.seats[i].IsEmpty)
				{
					continue;
				}
				if (Model.seats[i].seatNo == seatNo)
				{
					Model.seats[i].isTurn = true;
					View.Players[i].PlayTimerNew(timer);
					if (Model.seats[i].IsMe)
					{
						StartTimeOutAction(timer);

						if (string.Equals(DWSettings.Instance.GetConfigureInfo(SettingName.Vibrate), "True"))
						{
							Handheld.Vibrate();
						}
					}
					View.Players[i].ResetActStatus();
					break;
				}
			}

			UpdatePlayerMeAction();
		}

		public void CheckAvailableSeat()
		{
			var meIsPlaying = Model.IsMePlaying;

			for (var i = 0; i < Model.seats.Count; i++)
			{
				var model = Model.seats[i];
				model.PlayerViewActive = !model.IsEmpty;
				// Depend on player exist / I sit
				model.SeatViewActive = !meIsPlaying && model.IsEmpty;
			}
		}

		public void BetOption(DWPokerTournamentSeatModel.StatusEnum state, double chips, double callAmount = 0, double minRaise = 0, double maxRaise = 0)
		{
			Model.callChips = callAmount;
			Model.minRaiseChips = minRaise;
			Model.maxRaiseChips = maxRaise;

			if (View.IsPrebetChecked)
			{
				switch (View.PrebetAction)
				{
					case NOTIFY_PREBET_CHECK:
						if (Mathf.FloorToInt((float)Model.callChips) == 0)
						{
							NetworkController.SendCheckOrCall();
						}
						break;
					case NOTIFY_PREBET_CHECK_OR_FOLD:
						{
							if (Mathf.FloorToInt((float)Model.callChips) == 0)
							{
								NetworkController.SendCheckOrCall();
							}
							else
							{
								NetworkController.SendFold();
							}
						}
						break;
					case NOTIFY_PREBET_CALL_ANY:
						NetworkController.SendCheckOrCall(Mathf.FloorToInt((float)Model.callChips));
						break;
					case NOTIFY_PREBET_CALL:
						var difference = Model.raisedChipAmount - Model.MeCallChips;
						if (Mathf.FloorToInt((float)Model.callChips) == difference)
						{
							NetworkController.SendCheckOrCall(Mathf.FloorToInt((float)Model.callChips));
						}
						break;
					default: break;
				}

				View.PrebetResetAction();
			}

			// update player me action depend on seat info
			UpdatePlayerMeAction();

			var pot = Model.totalPot + Model.currentPotAmount;
			View.BetOption(state, chips, callAmount, minRaise, maxRaise, pot);
		}

		public void UpdatePlayerMeAction()
		{
			var isMePlaying = Model.IsMePlaying;
			var isMyTurn = Model.IsMyTurn;
			var myStatus = Model.MeStatus;
			var isFolded = myStatus == DWPokerTournamentSeatModel.StatusEnum.Fold;
			var isAllIn = myStatus == DWPokerTournamentSeatModel.StatusEnum.AllIn;
			var isPlayingHand =
				isMePlaying && !isFolded && myStatus != DWPokerTournamentSeatModel.StatusEnum.Waiting;

			if (!isMePlaying) View.UpdateBuyJackpot(0f);
			if (com.kleberswf.lib.core.Singleton<SmartFox.SmartfoxConnector>.Instance.ConnectionType == SmartFox.SFSInterface.V2X)
			{
				View.ActiveStickerButton = isMePlaying;
			}
			else
			{
				View.ActiveStickerButton = false;
			}

			View.ActiveStandUpButton = isMePlaying;

			View.ActiveActionGroup = isMePlaying;
			View.ActiveBuyJackPotGroup = isMePlaying;
			View.ActivePrebetActionBG = !isMyTurn && isPlayingHand && !isFolded && !isAllIn;
			View.ActiveActionBG = isMyTurn;
			View.RaiseOptionActive = View.RaiseOptionActive && isMyTurn && isPlayingHand && !isFolded;
		}

		public void ShowSticker(int seatNo, string pack = null, string sticker = null)
		{
			var model = GetSeatById(seatNo);
			var res = View.m_emoticonDialogView.getAnimByName(sticker);
			if (res)
				model.PlayerView.playSticker(res);
		}

		public void ShowBuyInTopUpDialog( int _topUpTime = 0 )
		{
			double playerChips = Model.MeChips;
			if (playerChips > 0) return;

			// param
			var min_Buy = Model.minBuy;
			var max_Buy = Model.maxBuy;
			var ante_Blind = Model.anteBlind;
			var last_balance = Model.balance;

			// Show buyin dialog
			View.ShowCashDialog(new DWPokerTournamentCashDialogView.Params()
			{
				SeatNo = _requestTakeSeatId,
				Balance = last_balance,
				MinBuy = min_Buy,
				MaxBuy = max_Buy,
				Ante = ante_Blind,
				Time = _topUpTime,
				BuyAmount = Math.Min(last_balance, min_Buy),
				onSubmit = (_params) =>
				{
					// Show loading
					UIManage.IsLoadingModelVisible = true;

					// send to server
					NetworkController.SendTopUp(Math.Floor(_params.BuyAmount));

					// update
					CancelSeatRequest();
				},
				OnClose = () =>
				{
					CancelSeatRequest();
				}
			});
		}

		public void ShowHandCardValue(int seatId, int _handType, STCard.STCardData[] _cards = null)
		{
			var model = GetSeatById(seatId);
			if (model == null) return;

			var _CardRank = View.GetCardRank(_handType, _cards);
			model.PlayerView.ShowHandCardValue(DWLocalizationManager.GetString(_CardRank.name));
		}

		public void ShowBuyInDialog()
		{
			IsRequestingSeat = false;

			// param
			var min_Buy = Model.minBuy;
			var max_Buy = Model.maxBuy;
			var ante_Blind = Model.anteBlind;
			var last_balance = Model.balance;

			// Show buyin dialog
			View.ShowCashDialog(new DWPokerTournamentCashDialogView.Params()
			{
				SeatNo = _requestTakeSeatId,
				Balance = last_balance,
				MinBuy = min_Buy,
				MaxBuy = max_Buy,
				Ante = ante_Blind,
				BuyAmount = Math.Min(last_balance, min_Buy),
				Time = 0,
				onSubmit = (_params) =>
				{
					// Show loading
					UIManage.Instance.ShowLoading(1f, true);

					// send to server
					NetworkController.SendTakeSeat(_params.SeatNo, Math.Round(_params.BuyAmount));

					// update
					CancelSeatRequest();
				},
				OnClose = () =>
				{
					CancelSeatRequest();
				}
			});
		}

		public void ShowCardRankWinner(int _handType, STCard.STCardData[] _cards)
		{
			var _CardRank = View.GetCardRank(_handType, _cards);
			View.CardRankWinValue = DWLocalizationManager.GetString(_CardRank.name);
		}

		public void CancelSeatRequest()
		{
			IsRequestingSeat = false;
			_requestTakeSeatId = -1;
		}

		private void OnSeatClicked(int _seatNo)
		{
			// sfx
			DWSoundLoader.PlaySound("button");

			// check request
			if (IsRequestingSeat) return;
			IsRequestingSeat = true;

			// update request
			_requestTakeSeatId = _seatNo;

			NetworkController.SendCheckBalance();

			ShowBuyInDialog();
		}

		public void Sit(int seatId, string userId, string userName, double chips, double callChips, double balance, string avatar = "",
			DWPokerTournamentSeatModel.StatusEnum status = DWPokerTournamentSeatModel.StatusEnum.Waiting)
		{
			var model = GetSeatById(seatId);
			model.userId = userId;
			if (string.IsNullOrEmpty(userName)) userName = userId;
			model.userName = userName;
			model.chips = chips;
			model.callChips = callChips;
			model.balance = balance;
			model.avatar = avatar;
			model.status = status;
			model.SeatViewActive = false;
			model.PlayerViewActive = true;

			// sat
			model.PlayerView.ResetActStatus();

			// player view
			if (model.PlayerView != null)
			{
				model.PlayerView.PlayerChipStack.ChangeAmount(callChips, true);
				model.PlayerView.PlayerName = userId;
				model.PlayerView.HideWinner();
				model.PlayerView.AddPlayerInfo(model.PlayerView.PlayerName, string.Empty);
				model.PlayerView.SetBuyIn(chips, false);

				// avatar
				var avaUrl = DWGlobal.GetAvatarUrl(userId);
				MonoBehaviour.LoadImageWWW(avaUrl, model.PlayerView.Avatar, model.PlayerView.DefaultAvatar);

			}
			model.PlayerView.ActivemBorderMe = model.IsMe;
			if (model.IsMe)
			{
				UIManage.IsLoadingModelVisible = false;
			}
			
			CheckAvailableSeat();
			UpdatePlayerMeAction();
		}
	
		#endregion

		#region Tournament

		// blind level: the blinds of the level, its number of the last, the time to the next level
		public void UpdateLevel(int level, int maxLevel, double smallBlind, double bigBlind, double ante, long nextLevelTime)
		{
			bool isChanged = Model.currentLevel > 0 && level != Model.currentLevel;
			Model.currentLevel = level;
			Model.MaxLevel = maxLevel;
			UpdateSmallBlind(smallBlind);
			UpdateBigBlind(bigBlind);
			UpdateAnteBlind(ante);
			var blinds = string.Format("{0}/{1}", smallBlind.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"), bigBlind.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"));
			if (ante > 0) blinds += string.Format(" ({0})", ante.Convert2UnitMoney("{0:0.00}K", "{0:0.00}M", "{0:0.00}B"));
			View.UpdateRoomLevelInfo(string.Format(DWLocalizationManager.GetString("TOUR_LEVEL"), level, maxLevel, blinds));
			View.UpdateNextLevelTime(nextLevelTime);
			if (isChanged) ShowEffect(View.m_nextLevelEffect);
		}

		// a break (or the wait before the start): the table waits and shows when it resumes
		public void UpdateBreak(long breakTime, bool isOpenDelay = false)
		{
			View.ActiveBreakTime = breakTime > 0;
			if (isOpenDelay) View.UpdateOpenDelayTime(breakTime);
			else View.UpdateBreakTime(breakTime);
		}

		public void UpdateRank(int rank, int remain, int totalUser)
		{
			View.UpdateRank(rank, remain, totalUser);
		}

		public void SitOut(int seatNo, bool sitOut)
		{
			var model = GetSeatById(seatNo);
			if (model.IsEmpty) return;
			model.sitOut = sitOut;
			model.PlayerView.SitOut = sitOut;
			if (model.IsMe)
			{
				View.ActiveSitAction = sitOut;
				UpdatePlayerMeAction();
			}
		}

		// the tournament moves the player to another of its tables
		public void ChangeRoom(int _tableId)
		{
			ShowEffect(View.m_changeRoomEffect);
			((DWPokerTournamentNetworkController2X)NetworkController).SendChangeRoomById(_tableId);
		}

		void ShowEffect(Transform effect)
		{
			if (effect) MonoBehaviour.StartCoroutine(_ShowEffect(effect));
		}

		IEnumerator _ShowEffect(Transform effect)
		{
			effect.gameObject.SetActive(true);
			yield return new WaitForSeconds(2f);
			effect.gameObject.SetActive(false);
		}

		#endregion

		#region Jackpot Action

		public void BuyJackpot(bool isBuy, double amount)
		{
			if (isBuy) NetworkController.SendBuyJackpot(amount);
			else NetworkController.SendUnBuyJackpot();
		}

		public void OnBuyJackpot(bool isBuy, double amount)
		{
			Model.buyJackpotAmount = isBuy ? amount : 0;
			View.UpdateBuyJackpot(isBuy ? amount : 0);
		}

		#endregion

		#region Bet Action

		// action CheckOrCall
		protected void CheckOrCall()
		{
			View.ActiveActionBG = false;
			NetworkController.SendCheckOrCall(Mathf.FloorToInt((float)Model.callChips));
		}

		// action Raise
		public void BetOrRaise(double _amount)
		{
			View.ActiveActionBG = false;
			NetworkController.SendBetOrRaise(_amount);
		}

		// action Fold
		public void Fold()
		{
			View.ActiveActionBG = false;
			NetworkController.SendFold();
		}

		public void PlayerAct(DWPokerTournamentSeatModel.StatusEnum act, int seatNo, double amount = 0)
		{
			var logMessage = string.Empty;
			var model = GetSeatById(seatNo);
			var playerView = View.GetPlayerView(seatNo);

			model.status = act;
			model.callChips += amount;
			model.chips -= amount;
			model.chips = Math.Max(0, model.chips);

			// common amount that on the table
			Model.currentPotAmount += amount;
			Model.isCallAmountChanged = false;

			// hide loading
			if (model.IsMe)
			{

				if (act.Equals(DWPokerTournamentSeatModel.StatusEnum.Fold))
				{
					IsGameRunning = false; // block prebet bottom button
				}
			}
			switch (act)
			{
				case DWPokerTournamentSeatModel.StatusEnum.SB:
					logMessage = "SB";
					playerView.PostSmallBlind();
					playerView.PlayerChipStack.ChangeAmount(model.callChips);
					Model.isCallAmountChanged = true;
					break;
				case DWPokerTournamentSeatModel.StatusEnum.BB:
					logMessage = "BB";
					playerView.PostBigBlind();
					playerView.PlayerChipStack.ChangeAmount(model.callChips);
					Model.isCallAmountChanged = true;
					Model.raisedChipAmount = Model.bigBlind;
					break;
				case DWPokerTournamentSeatModel.StatusEnum.Ante:
					break;
				case DWPokerTournamentSeatModel.StatusEnum.Check:
					logMessage = "Check";
					playerView.Check();
					DWSoundLoader.PlaySound("check_fast");
					break;
				case DWPokerTournamentSeatModel.StatusEnum.Call:
					logMessage = "Call";
					playerView.Call();
					playerView.PlayerChipStack.ChangeAmount(model.callChips);
					DWSoundLoader.PlaySound("check_fast");
					break;
				case DWPokerTournamentSeatModel.StatusEnum.Bet:
					logMessage = "P_BET";
					playerView.Bet();
					playerView.PlayerChipStack.ChangeAmount(model.callChips);
					DWSoundLoader.PlaySound("raise");
					break;
				case DWPokerTournamentSeatModel.StatusEnum.Raise:
					logMessage = "Raise";
					playerView.Raise();
					playerView.PlayerChipStack.ChangeAmount(model.callChips);
					DWSoundLoader.PlaySound("raise");
					break;
				case DWPokerTournamentSeatModel.StatusEnum.AllIn:
					logMessage = "AllIn";
					playerView.AllIn();
					playerView.PlayerChipStack.ChangeAmount(model.callChips);
					DWSoundLoader.PlaySound("raise");
					break;
				case DWPokerTournamentSeatModel.StatusEnum.Fold:
					logMessage = "Fold";
					playerView.Fold();
					DWSoundLoader.PlaySound("fold");
					playerView.FoldCards(model.IsMe);
					break;
				default:
					break;
			}
			if (!String.IsNullOrEmpty(logMessage))
			{
				var callAmountMessage = model.callChips > 0 ? $"{model.callChips}" : String.Empty;
			}

			// update
			playerView.SetBuyIn(model.chips, true);

			// update prebet
			var status = Model.MeStatus;
			var isFolded = status == DWPokerTournamentSeatModel.StatusEnum.Fold;
			var isPlayingHand = Model.IsMePlaying && !isFolded && status != DWPokerTournamentSeatModel.StatusEnum.Waiting;
			if (!isPlayingHand) return;

			if (Model.raisedChipAmount < model.callChips)
			{
				Model.isCallAmountChanged = true;
				Model.raisedChipAmount = model.callChips;
			}
			var balance = Model.raisedChipAmount - Model.MeCallChips;
			View.UpdatePrebetAction(balance, Model.MeChips, Model.isCallAmountChanged);
		}

		public void ShowChatMessage(int seatNo, string message)
		{
			var model = GetSeatById(seatNo);
			model.PlayerView.ShowPublicMsg(message);
		}

		public void OnStandUpClicked()
		{
			UIManage.IsLoadingModelVisible = true;
			NetworkController.SendStandUp();
		}


		#endregion

		public int GetUserSeatNo()
		{
			var seatIndex = -1;
			var seatModels = Model.seats;
			for (int i = 0; i < Model.seats.Count; i++)
			{
				var seat = seatModels[i];
				if (seat.IsMe)
				{
					return seat.seatNo;
				}
			}
			return seatIndex;
		}

		public void StartTimeOutAction(float time)
		{
			if (TimeOutAction != null)
				MonoBehaviour.StopCoroutine(TimeOutAction);
			TimeOutAction = MonoBehaviour.StartCoroutine(SetActionTimeOut(time));
		}

		public void StopTimeOutAction()
		{
			if (TimeOutAction != null)
				MonoBehaviour.StopCoroutine(TimeOutAction);
		}

		public IEnumerator SetActionTimeOut(float time)
		{
			while (time > 0)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			View.ActiveActionGroup = false;
		}


		#region 2.X Feature



		#endregion

		public void ClearSeats()
		{
			foreach (var model in Model.seats)
			{
				if (model == null)
					return;

				// hide loading
				UIManage.IsLoadingModelVisible = false;

				model.userId = string.Empty;
				model.userName = string.Empty;
				model.chips = 0f;
				model.callChips = 0f;
				model.balance = 0f;
				model.status = DWPokerTournamentSeatModel.StatusEnum.Empty;
				model.SeatViewActive = false;
				if (model.PlayerView != null)
				{
					if (model.PlayerView.PlayerChipStack)
					{
						model.PlayerView.PlayerChipStack.ChangeAmount(0);
					}
					model.PlayerViewActive = false;
					model.PlayerView.PlayerName = model.userId;
					model.PlayerView.HideWinner();
					model.PlayerView.SetBuyIn(model.chips, false);
					model.PlayerView.m_avatar.sprite = model.PlayerView.DefaultAvatar;
					model.PlayerView.AddPlayerInfo(model.PlayerView.PlayerName, model.balance.ToString());
					model.PlayerView.ActivemBorderMe = false;
				}
			}
			CheckAvailableSeat();
			UpdatePlayerMeAction();
		}

		public void ClearCards()
		{
			StopCoroutShowMeHoleCard();

			for (var i = 0; i < Model.seats.Count; i++)
			{
				var model = Model.seats[i];
				model.ClearHoles();

				if (model.IsEmpty)
					continue;

				var playerView = View.GetPlayerView(model.seatNo);
				if (playerView != null)
				{
					playerView.HideCards(View.DummySprite);
				}
			}
		}

		public void AutoTakeSit()
		{
			if (DWGlobal.Instance.IsJoinRoomAutoSitMode)
			{
				DWGlobal.Instance.IsJoinRoomAutoSitMode = false;
				var seatModels = Model.seats;
				for (int i = 0; i < Model.seats.Count; i++)
				{
					var seat = seatModels[i];
					if(seat.IsEmpty) {
						OnSeatClicked(seat.seatNo);
						return;
					}
				}
			}
		}

		public void ApplyLayouts(int maxPlayer)
		{
			var desc = maxPlayer.ToString();

			View.PlayerLayout.ApplyLayout(desc);
			View.ChipStackLayout.ApplyLayout(desc);
			View.DealerButtonLayout.ApplyLayout(desc);
			View.DummyCardsLayout.ApplyLayout(desc);
			View.potLayouts.ApplyLayout(desc);
			View.uiLayouts.ApplyLayout("landscape");

			// Update Dealer
			UpdateDealerButtonPosition(_seatNoDealer);

			// update player chip view
			foreach (var playerView in View.Players)
			{
				playerView.refreshChipStack();
			}

			// update pot
			foreach (var potView in View.Pots)
			{
				if (potView) potView.ChangeAmount(potView.Chips, false);
			}
		}
	}
}

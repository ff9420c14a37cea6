using UnityEngine;
using System.Collections;
using Ralnerex.UI;
using Valvanix.Games.PokerRazz.Network;
using SmartFox;
using CodeLib.Controller.Games.PokerRazz.Model;
using Valvanix.View;
using Valvanix.Manager;
using Valvanix;
using Frameworks.Casino;
using com.kleberswf.lib.core;
using Valvanix.Common;
using System;
using Valvanix.API.Response;
using System.Collections.Generic;
using CodeLib.Controller.Games.PokerRazz.View;
using Sfs2X.Entities.Data;

namespace CodeLib.Controller.Games.PokerRazz
{
    public class DWPokerRazzApplication : UnityTransform,IBaseController
    {
        public Coroutine Corou_Ping = null;

		public DWPokerRazzModel Model { get; private set; }
		public DWPokerRazzView View { get; private set; }


        public DWPokerRazzShuffleCardView ShuffleCardView
        {
            get { return View.m_shuffleCardView; }
        }

		public DWListTableResponse.DWPokerRazzTableInfo TableInfo { get; private set; }
        public DWPokerRazzControllerInterface NetworkController { get; private set; }
        public bool IsRequestingSeat {get;private set;}


        #region Notify

        public const string NOTIFY_PREBET_CHECK_OR_FOLD 	= "preAction.CheckOrFold@change";
        public const string NOTIFY_PREBET_CHECK 			= "preAction.Check@change";
        public const string NOTIFY_PREBET_CALL_ANY 			= "preAction.CallAny@change";
        public const string NOTIFY_PREBET_CALL 				= "preAction.Call@change";
        public const string NOTIFY_SEAT_CLICKED 			= "seat@click";
        public const string NOTIFY_GLOBAL_JACKPOT_TOGGLE 	= "view.globaljackpot@change";
        public const string NOTIFY_BUY_JACKPOT_CLICKED 		= "buyjackpot@change";
        public const string NOTIFY_ACTION_CHECK_OR_CALL_CLICKED = "action.CheckOrCall@click";
        public const string NOTIFY_ACTION_RAISE_CLICKED 		= "action.Raise@click";
        public const string NOTIFY_ACTION_FOLD_CLICKED 			= "action.Fold@click";
        public const string NOTIFY_ACTION_RAISE_CONFIRMED 		= "action.RaiseOption@confirmed";
        public const string NOTIFY_ACTION_QUICK_BUY_CONFIRMED 	= "action.quickBuy@confirmed";
        public const string NOTIFY_MENU_LOBBY_CLICKED 			= "menu_ExitToLobby@click";
        public const string NOTIFY_MENU_STANDUP_CLICKED 		= "menu_StandUp@click";
        public const string NOTIFY_MENU_SOUND_TOGGLE 			= "menu_Sound@change";
        public const string NOTIFY_MENU_HISTORY_CLICKED 		= "menu_History@click";
        public const string NOTIFY_MENU_CHAT_CONFIRMED 			= "menu_Chat@confirmed";
        public const string NOTIFY_TUTORIAL_CLICK 				= "menu_Tutorial@click";
        public const string NOTIFY_EMOTICONS_CLICK 				= "menu_Emoticon@click";
		public const string NOTIFY_MENU_ORIENTATION_CLICKED 	= "menu_Orientation@click";

		private const string NOTIFY_JACKPOT_INFO 				= "jackPotInfo@click";
		public const string NOTIFY_SLIDERCASHDIALOG_DOWN		= "cash.sliderhandle@down";
		public const string NOTIFY_ROOM_INFOS_CLICK				= "info_Room@click";

		//send to sever
		public const string NOTIFY_EMOTICON_SELECT				= "sticker@click";

        #endregion

		public const string POOL_NAME = "PokerRazz";


        public override void InitTrans(Transform _transform)
        {
            base.InitTrans(_transform);
			MonoBehaviour = _transform.GetComponent<EmptyBehaviour>();
			if(MonoBehaviour == null) MonoBehaviour = _transform.gameObject.AddComponent<EmptyBehaviour>();
        }

        public override void Awake()
        {
            Model = new DWPokerRazzModel(this);
            View = new DWPokerRazzView(this, transform);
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
                Corou_Ping = null;
            }
            Corou_Ping = MonoBehaviour.StartCoroutine(PingUpdate());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if(NetworkController!=null) ((SmartFoxController)NetworkController).OnDestroy();
			MonoBehaviour.StopAllCoroutines();
			UIManage.Instance.StoptExtendSession();
        }

        IEnumerator PingUpdate()
        {
            while (true)
            {
                Ping ping = new Ping("172.217.27.46");
                float TimeOut = 0f;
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

		IEnumerator IntervalPing()
		{
			while (true)
			{
				NetworkController.Ping();
				yield return new WaitForSeconds(60f);
			}
		}

        #region Load scene

        public DWPokerRazzSeatModel GetSeatById(int seatNo)
        {
            if (seatNo - 1 < 0 || Model.seats.Count < seatNo)
            {
                DW.Error(string.Format("GetSeatById crash : Model.seats.Count:{0},{1}", Model.seats.Count, seatNo - 1));
            }
            return Model.seats[seatNo - 1];
        }

        public double GetCurrentPlayerCall(int seatNo)
        {
            DWPokerRazzSeatModel m = GetSeatById(seatNo);
            if (m != null) return m.callChips;
            return 0;
        }

        void OnSceneLoaded()
        {
            TableInfo = DWGlobal.Instance.Table as DWListTableResponse.DWPokerRazzTableInfo;

            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.X2)
            {
                NetworkController = new DWPokerRazzNetworkController2X(this);
            }
            else
            {
                DW.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, delegate (UIMessageDialogAction cb)
                {
                    GoToLobby();
                });
                return;
            }
			UIManage.IsLoadingModelVisible = true;

			View.RunningText = string.Empty;

			CheckAvailableSeat();
            ClearHand();
            ClearWinners();
            ResetUpperCardUse();
            ClearCurrentTurn();
            ClearTimer();

			View.ActiveActionBG = false;
			View.ActiveActionGroup = false;
            View.ActiveBuyJackPotGroup = false;
            View.UpdateGlobalJackpot(0, true);
			View.UpdateGlobalJackpotPayrate(new[] { "", "", "", "", "" });
            View.CardRankWinValue = "";
            View.HideCashDialog();
			View.ActiveHistoryDialog = false;
            View.UpdateCardRankProgress();
			View.ActiveStandUpButton = false;

			View.HideJackPotWinner();

            View.UpdateBuyJackpot(0);

            View.IsBuyJackpot = false;

			View.TurnONOFFSound = DWSoundLoader.GetSoundMuted();
			
			IsRequestingQuickBuy =  false;
            IsRequestExitToLobby = false;
            Model.isJackpotEnabled = true;
            Model.IsGameRunning = false;
            if (TableInfo != null)
            {
                Model.minBuy = TableInfo.MinBuy;
                Model.maxBuy = TableInfo.MaxBuy;
                Model.anteBlind = TableInfo.Ante;

                UpdateMaxPlayer(TableInfo.MaxPlayerCount);
                string fastChar = TableInfo.IsFast ? " - FAST" : "";
                string roomInfo = string.Format("{0} \n<color=yellow>{1}/{2}</color>\n({3}/{4})", TableInfo.TableName.ToUpper() + fastChar, DWUtils.Convert2UnitMoney(TableInfo.SmallBlind, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"), DWUtils.Convert2UnitMoney(TableInfo.BigBlind, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"), DWUtils.Convert2UnitMoney(TableInfo.MinBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"), DWUtils.Convert2UnitMoney(TableInfo.MaxBuy, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"));
                UpdateRoomName(roomInfo);
            }

            foreach (DWPokerRazzSeatModel seat in Model.seats)
            {
                seat.SeatViewActive = false;
                seat.PlayerViewActive = false;
            }
            UIManage.Instance.StartExtendSession();
        }

        #endregion

        #region Notification handle

        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
			switch (p_event)
			{
				case NOTIFY_SEAT_CLICKED:
					OnSeatClicked((int) p_data[0]);
					break;
				case NOTIFY_MENU_STANDUP_CLICKED:
					OnStandUpClicked();
					break;
				case NOTIFY_MENU_LOBBY_CLICKED:
					RequestExitToLobby();
					break;
				case NOTIFY_ACTION_CHECK_OR_CALL_CLICKED:
					break;
				case NOTIFY_ACTION_RAISE_CLICKED:
					break;
				case NOTIFY_ACTION_RAISE_CONFIRMED:
					double raiseAmount = (double)p_data[0];
					break;
				case NOTIFY_ACTION_FOLD_CLICKED:
					break;
				case NOTIFY_BUY_JACKPOT_CLICKED:
					{
						bool buyJP = View.IsBuyJackpot;
						int BuyId =  View.BuyJackpotId;
						double bp = 0;

						if (buyJP && Model.buyJackPotPrice != null && BuyId <= Model.buyJackPotPrice.Length)
						{
							bp = Model.buyJackPotPrice[BuyId - 1];
						}

						BuyJackpot(buyJP, bp);
						break;
					}
				case NOTIFY_MENU_SOUND_TOGGLE:
					bool soundOn = View.TurnONOFFSound;
					DWSoundLoader.SetSoundMute(soundOn);
					DWSettings.Instance.SetConfigureInfo(SettingName.BGM, (!soundOn).ToString());
					DWSettings.Instance.SaveAllSetting();
					break;
				case NOTIFY_MENU_HISTORY_CLICKED:
					View.ActiveHistoryDialog = true;
					break;
				case NOTIFY_MENU_CHAT_CONFIRMED:
					string message = (string)p_data[0];
					SendChat(message);
					break;
				case NOTIFY_EMOTICONS_CLICK:
					View.ShowEmoticonDialog();
					break;
				case NOTIFY_EMOTICON_SELECT:
					if (NetworkController != null && SmartfoxConnector.Instance.ConnectionType == SFSInterface.X2)
					{
						((DWPokerRazzNetworkController2X)NetworkController).SendEmo((string)p_data[0]);
					}
					break;

				case NOTIFY_ACTION_QUICK_BUY_CONFIRMED:
					double buyAmount = (double)p_data[0];
					SendQuickBuyIn(buyAmount);
					break;
				case NOTIFY_TUTORIAL_CLICK:
					OnTutorialRequest();
					break;
				case NOTIFY_JACKPOT_INFO:
					View.ShowJackPotInfo();
					break;
				case NOTIFY_SLIDERCASHDIALOG_DOWN:
					View.m_cashDialogView.KeyBoard.reset();
					View.m_cashDialogView.KeyBoard.gameObject.SetActive(false);
					break;
				case NOTIFY_ROOM_INFOS_CLICK:
					break;
				case NOTIFY_MENU_ORIENTATION_CLICKED:
					OnChangeOrientationClicked();
					break;
			}

			View.TableListView.OnNotification(p_event, p_target, p_data);
        }

        public void SendChat(string message)
        {
           NetworkController.SendChat(message);
        }

        public void SendQuickBuyIn(double _amount)
        {
			NetworkController.SendQuickBuyIn(_amount);
        }

        void OnTutorialRequest()
        {
            string langCode = DWLocalizationManager.GetCurrentLanguageCode();
            langCode = langCode == "ko" ? "kr" : langCode;
            string tutorialFolder = "poker";
            string url = string.Format("{0}?lang={1}&t={3}#{2}", DWGlobal.Instance.ApplicationInfo.TutorialLink, langCode, tutorialFolder, Time.timeSinceLevelLoad);
            DW.Utils.OpenWebView(url);
        }

        public bool IsRequestingQuickBuy
        {
            get;
            private set;
        }

        public void RequestQuickBuyIn()
        {
            if (View.ActivePrebetActionBG)
            {
                View.PrebetResetAction();
                View.ActivePrebetActionBG = false;
            }
            if (Model.IsMePlaying && !IsRequestingQuickBuy)
            {
                IsRequestingQuickBuy = true;
                if (Model.MeChips >= Model.maxBuy)
                    return;
                View.ShowQuickBuy(new DWPokerRazzQuickBuyView.Param
                {
                    minBuy = Model.minBuy,
                    maxBuy = Model.maxBuy,
                    avgBuy = (Model.minBuy + Model.maxBuy) / 2,
                    balance = Model.balance,
                    chips = Model.MeChips
                });
            }
        }

        public void CancelRequestQuickBuyIn()
        {
            if(IsRequestingQuickBuy)
            {
                IsRequestingQuickBuy = false;
                View.HideQuickBuy();
            }
        }

        public bool IsRequestExitToLobby
        {
            get;
            private set;
        }

        public bool IsExitToLobbyRunning
        {
            get;
            set;
        }

        public void RequestExitToLobby()
        {
			if (Model.IsGameRunning && Model.IsMePlaying)
			{
				UIManage.ShowMessageDialog("",
					DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
					UIMessageDialogActionStyle.Ok, null, null, UIManage.Const.CanvasName.GENERAL);
				return;
			}

            if (IsRequestExitToLobby) return;
            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;
            SmartFoxController sfsController = (SmartFoxController)NetworkController;
            if (sfsController == null || !sfsController.IsValid){
                GoToLobby();
            }else
            {
                if (Model.IsMePlaying)
                {
                    NetworkController.SendStandUp();
                }
                NetworkController.GoToLobby();
                UIManage.IsLoadingModelVisible = true;
            }
        }

        public void GoToLobby()
        {
            double totalBalance = Model.balance + Model.MeChips;
            DWGlobal.Instance.Balance = totalBalance;
            if (DWSceneManager.Instance != null)
                DWSceneManager.LoadLevel("scene_lobby");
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

        public void UpdateGlobalJackpotPayrate(string[] _jackpotPayrate)
        {
            View.UpdateGlobalJackpotPayrate(_jackpotPayrate);
        }

        int _seatNoDealer = -1;
        public void UpdateDealerButtonPosition(int seatNo)
        {
            DWPokerRazzPlayerView playerView = View.GetPlayerView(seatNo);
            if (playerView != null) {
                View.UpdateDealerButtonPosition(playerView.DealerButtonPosition);
                _seatNoDealer = seatNo;
            }
        }

        public void ReUpdateDealerButtonPosition()
        {
            DWPokerRazzPlayerView playerView = View.GetPlayerView(_seatNoDealer);
            if(playerView!=null)
            {
                View.ForceUpdateDealerButtonPosition(playerView.DealerButtonPosition);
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

            foreach (DWPokerRazzSeatModel seat in Model.seats)
            {
                seat.SeatViewActive = !seat.PlayerViewActive;
            }
        }

        internal void UpdateSmallBlind(double smallBlind)
        {
            Model.smallBlind = smallBlind;
        }

        public void UpdateBigBlind(double bigBlind)
        {
            Model.bigBlind = bigBlind;
        }

        public void UpdateBetTime(float betTime)
        {
            Model.timer = betTime;
        }

        public void UpdateUserBalance(double balance)
        {   
            Model.balance = balance;
            View.UpdateBalance(balance);
        }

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

        public void UpdateCardRankProgress( int _handType = -999, STCard.STCardData[] _cards = null )
        {
            View.UpdateCardRankProgress( _handType, _cards );
        }


        #endregion

        #region Common
        public void SetPlayerBuyIn(int seatNo, double buyInAmount, bool tween = true)
        {
            DWPokerRazzSeatModel m = GetSeatById(seatNo);
            DWPokerRazzPlayerView v = View.GetPlayerView(seatNo);
            if (v != null)
            {
				
				m.chips = Math.Max(0, buyInAmount);
				v.SetBuyIn(m.chips, tween);
            }
        }

        public void DistributeHoleCardsSFS2X(int cardCount, int[] seatNos, bool isDummy = false)
        {
			if (cardCount <= 0)
			{
				m_completeDealCard = true;
				return;
			}
			m_completeDealCard = false;

            List<DWPokerRazzPlayerView> receivers = new List<DWPokerRazzPlayerView>();

			foreach (int seatNo in seatNos) receivers.Add(View.GetPlayerView(seatNo));

            ShuffleCardView.DealCards(receivers, cardCount, delegate(DWPokerRazzPlayerView player, STCard card) {
				card.gameObject.SetActive(true);
				card.IsDummy = true;
            }, delegate () 
            {
                m_completeDealCard = true;
            }, 1.0f);

            DWSoundLoader.PlaySound("shuffle");
        }

        bool m_completeDealCard = false;

		public void ResetActStatus(bool resetInHandPlaying = false)
		{
			for (int i = 0; i < Model.seats.Count; i++)
			{
				DWPokerRazzSeatModel seat = Model.seats[i];
				if (seat.status == DWPokerRazzSeatModel.StatusEnum.Empty || seat.status == DWPokerRazzSeatModel.StatusEnum.EmptyChip)
					continue;

				if (resetInHandPlaying)
				{ 
					switch (seat.status)
					{
						case DWPokerRazzSeatModel.StatusEnum.Waiting:
						case DWPokerRazzSeatModel.StatusEnum.BRING_IN:
						case DWPokerRazzSeatModel.StatusEnum.COMPLETE:
							continue;
					}
				}

				seat.status = DWPokerRazzSeatModel.StatusEnum.Playing;
				DWPokerRazzPlayerView player = View.GetPlayerView(seat.seatNo);
				player.ResetActStatus();
			}
		}
        

		public void ShowDefaultWinner2X(int seatId, double winAmount, double feeAmount, int potId)
		{
			MonoBehaviour.StartCoroutine(doFoldPotCollectAndWinner(seatId, winAmount, feeAmount));
		}

		IEnumerator doFoldPotCollectAndWinner2X(int seatId, double winAmount, double feeAmount, int _potId)
		{
			CollectPostChips(1);
			yield return new WaitForSeconds(0.5f);
			MakePot(_potId, 0);
			ShowWinner(1, seatId, double.MaxValue, winAmount, feeAmount);
			for (int potId = 2; potId <= Model.pots.Count; potId++)
			{
				Model.UpdatePot(potId, 0);
				View.GetPot(potId).ChangeAmount(0, false);
			}
		}

		public void ShowDefaultWinner( int seatId, double winAmount, double feeAmount )
		{
			MonoBehaviour.StartCoroutine(doFoldPotCollectAndWinner(seatId, winAmount, feeAmount));
		}

		IEnumerator doFoldPotCollectAndWinner(int seatId, double winAmount, double feeAmount)
		{
			CollectPostChips(1);
			yield return new WaitForSeconds(1.5f);

            MakePot(1, 0);
			ShowWinner(1, seatId, double.MaxValue, winAmount, feeAmount);
            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.X1)
				CaptureScreenShot(1f);

            DWPokerRazzSeatModel _model = GetSeatById(seatId);
            DWPokerRazzPlayerView _player = _model.PlayerView;
            
            for (int potId = 2; potId <= Model.pots.Count; potId++)
            {
                STChipStack _potView = View.GetPot(potId);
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
            DWPokerRazzSeatModel seat = GetSeatById(seatId);
            for (int i = 0; i < holeCards.Length; i++)
            {
                seat.AddHole(holeCards[i]);
            }
            DWPokerRazzPlayerView player = seat.PlayerView;
			player.ShowCards(player.HoleCards, holeCards, true);
        }

        public void ShowCardsYield(int seatId, STCard.STCardData[] holeCards)
        {
            MonoBehaviour.StartCoroutine(IEShowCardsYield(seatId, holeCards));
        }

        IEnumerator IEShowCardsYield(int seatId, STCard.STCardData[] holeCards)
        {
            float timeOut = 3;
            while (!m_completeDealCard && timeOut > 0)
            {
                timeOut -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            ShowPlayerHoleCards(seatId, holeCards);
        }

		Coroutine coroutShowMeHoleCard = null;
        public void ShowMeHoleCards(int seatId, STCard.STCardData[] holeCards)
        {
			if(coroutShowMeHoleCard!=null) MonoBehaviour.StopCoroutine(coroutShowMeHoleCard);
			coroutShowMeHoleCard = MonoBehaviour.StartCoroutine(IEShowPlayersHoleCards(seatId, holeCards));
        }

		public void StopCoroutShowMeHoleCard()
		{
			if (coroutShowMeHoleCard != null) MonoBehaviour.StopCoroutine(coroutShowMeHoleCard);
		}

        IEnumerator IEShowPlayersHoleCards(int seatId, STCard.STCardData[] holeCards)
        {
            while (!m_completeDealCard)
                yield return null;
            yield return new WaitForSeconds(0.3f);
            ShowPlayerHoleCards(seatId, holeCards);
        }

        public void ShowPlayerHoleCards(int seatId, STCard.STCardData[] holeCards)
        {
            DWPokerRazzSeatModel seat = GetSeatById(seatId);
            for (int i = 0; i < holeCards.Length; i++)
            {
                seat.AddHole(holeCards[i]);
            }
            DWPokerRazzPlayerView player = seat.PlayerView;
			player.ShowCards(player.HoleCards, holeCards);
        }

		public void ShowWinner(int potId, int seatId, double potAmount, double winAmount, double feeAmount, STCard.STCardData[] holeCards = null)
        {
            STChipStack pot = View.GetPot(potId);
            DWPokerRazzSeatModel seat = GetSeatById(seatId);
            DWPokerRazzPlayerView player = seat.PlayerView;
            STChipStack chipStack = player.PlayerChipStack;

			chipStack.ChangeAmount(0, false);

            double potRemainAmount = Math.Max(0, (pot.Chips - potAmount)); 

            pot.setMoveTime(1f);
            pot.setDelayTime(0.06f);
            pot.updateEndOffSet(new Vector3(10, 10));
            pot.MoveChipsAndDespawn(pot.transform, player.transform, potAmount, pot.getChipsCount());

            seat.balance += winAmount;
            seat.chips += winAmount;
            
            Model.UpdatePot(potId, potRemainAmount);

			player.SetBuyIn(seat.chips, true);

			player.ShowWinner(winAmount, feeAmount, holeCards);
            DWSoundLoader.PlaySound("chips_winner");

            string logFee = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", feeAmount) : "";
            View.LogView.AddUserLog(seatId, seat.userName, string.Format("{0} {1} {2}", DWLocalizationManager.GetString("LOG_WIN"), winAmount, logFee));
			View.IsActiveJackpotAct = true;
        }

        public void ShowWinner2X(int potId, int seatId, double potAmount, double winAmount, double feeAmount, STCard.STCardData[] holeCards = null)
        {
            STChipStack pot = View.GetPot(potId);
            DWPokerRazzSeatModel seat = GetSeatById(seatId);
            DWPokerRazzPlayerView player = seat.PlayerView;
            STChipStack chipStack = player.PlayerChipStack;

            player.ShowWinner2X(winAmount, feeAmount, holeCards);

            MonoBehaviour.StartCoroutine(IEShowChipWin(potId, seatId, potAmount, winAmount, feeAmount, 0.5f));

			View.IsActiveJackpotAct = true;
        }

        IEnumerator IEShowChipWin(int potId, int seatId, double potAmount, double winAmount, double feeAmount, float delaytime)
        {
            STChipStack pot = View.GetPot(potId);
            DWPokerRazzSeatModel seat = GetSeatById(seatId);
            DWPokerRazzPlayerView player = seat.PlayerView;
            STChipStack chipStack = player.PlayerChipStack;

            if (player != null) player.m_lbwinchip.gameObject.SetActive(false);

            yield return new WaitForSeconds(delaytime);

			double potRemainAmount = Math.Max(0, (pot.Chips - potAmount));
            
            MakePot(potId, 0);

			chipStack.ChangeAmount(0, false);
            pot.setMoveTime(1f);
            pot.setDelayTime(0.06f);
            pot.updateEndOffSet(new Vector3(10, 10));

            pot.MoveChipsAndDespawn(pot.transform, player.transform, potAmount, pot.getChipsCount());

            seat.balance += winAmount;
            seat.chips += winAmount;

            Model.UpdatePot(potId, potRemainAmount);

            player.SetBuyIn(seat.chips, true);
            DWSoundLoader.PlaySound("chips_winner");

            string logFee = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", DWUtils.ConvertToCurrencyWithoutFloating(feeAmount)) : "";
            player.m_lbChipWins.text = "+"+ DWUtils.ConvertToCurrencyWithoutFloating(winAmount) + logFee;
            player.SetWinLoseChipColor = true;
        }

		public void ShowJackPotWinner( int _seatNo = -1, string _userId = "", double _jackPotMoney = 0, string _prizeName = "" )
        {
            if (_seatNo == -1 && string.IsNullOrEmpty(_userId))
                return;

            _userId = _seatNo != -1 ? GetSeatById( _seatNo ).userId : _userId;

            View.ShowJackPotWinner( _userId, _jackPotMoney, _prizeName );

			View.LogView.AddUserLog(_seatNo, _userId, 
				string.Format("{0} {1}",
				DWLocalizationManager.GetString("LOG_WIN_JACKPOT"),
				_jackPotMoney));
        }
		
        public void ShowRefundWinner( int seatId, int potId, double winAmount )
        {  
            CollectPostChips(potId);
            Model.UpdatePot( potId, 0 );
            STChipStack pot = View.GetPot( potId );
            DWPokerRazzSeatModel seat = GetSeatById( seatId );
            DWPokerRazzPlayerView player = seat.PlayerView;

            pot.setMoveTime(1f);
            pot.setDelayTime(0.06f);
            pot.updateEndOffSet(new Vector3(10, 10));

            pot.MoveChipsAndDespawn( pot.transform, player.transform, seat.chips + winAmount, pot.getChipsCount() );
            player.SetBuyIn( seat.chips + winAmount, true);
        }
        
        public void ClearPlayersCall()
        {
            for (int i = 0; i < Model.seats.Count; i++)
            {
                Model.seats[i].callChips = 0;
            }
        }

        public void CollectPostChips(int potId)
        {
            STChipStack pot = View.GetPot(potId);
            for (int i = 0; i < View.Players.Count; i++)
            {
                STChipStack chipStack = View.Players[i].PlayerChipStack;
                if (chipStack.Chips <= 0)
                    continue;
                double posted = chipStack.Chips;
                chipStack.ChangeAmount(0, true);
                chipStack.MoveChipsAndDespawn(chipStack.transform, pot.transform, posted, chipStack.getChipsCount());
                DWSoundLoader.PlaySound("chips_winner");
            }
        }
        
        public void MakePot(int potId, double amount)
        {
            Model.SetPot(potId, amount);
            STChipStack pot = View.GetPot(potId);
            if (pot.Chips != amount) pot.ChangeAmount(amount, false);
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
            DWPokerRazzSeatModel seat = GetSeatById(seatNo);
            DWPokerRazzPlayerView player = seat.PlayerView;
			if (seat.IsEmpty) return;
            View.HighlightPlayerCard(player.HoleCards, cards);
        }

		public void UpperPlayerCardsUse(int seatNo, STCard.STCardData[] cards)
		{
			DWPokerRazzSeatModel seat = GetSeatById(seatNo);
			DWPokerRazzPlayerView player = seat.PlayerView;
			if (seat.IsEmpty) return;
			View.UpperPlayerCardsUse(player.HoleCards, cards);
		}

        public void ClearWinners()
        {
            foreach (DWPokerRazzSeatModel seat in Model.seats)
            {
                if (seat.PlayerView != null)
					seat.PlayerView.HideWinner();
            }
        }
		public void ResetUpperCardUse()
		{
			foreach (DWPokerRazzSeatModel seat in Model.seats)
			{
				if (seat.PlayerView != null)
					seat.PlayerView.ResetUpperCardUse();
			}
		}

        public void CaptureScreenShot(float _delayTime = 0)
        {
            MonoBehaviour.StartCoroutine(_CaptureScreenShot(_delayTime));
        }

        public IEnumerator _CaptureScreenShot(float _delayTime = 0)
        {
            yield return new WaitForSeconds(_delayTime);
            View.ActiveHistoryDialog = false;

            HideAllPoupsOnCapture();
            if (Model.IsMePlaying)
            {
                View.CaptureScreenShot();
            }
        }

        private void HideAllPoupsOnCapture()
        {
            View.m_jackPotContainer.gameObject.SetActive(false);
            View.m_emoticonDialogView.ForceHide();
            View.TableListView.Hide();
			View.LogView.Hide();
			View.CardRankWinValue = string.Empty;

            DWUIWebView.Instance.Hide();
        }


        public void ClearHand()
        {   
            ClearCurrentTurn();
            ClearPlayerOdds();
			View.IsActiveJackpotAct = true;

			Model.ClearPots();
            Model.totalPot = 0;

            if (View.m_totalPot)
            {
                View.m_totalPot.ChangeAmount(0, false);
                View.m_totalPot.gameObject.SetActive(false);
            }
            for (int i = 0; i < View.Pots.Length; i++)
            {
                View.Pots[i].ChangeAmount(0, false);
                View.Pots[i].updateEndOffSet(Vector3.zero);
            }
            for (int i = 0; i < Model.seats.Count; i++)
            {
                DWPokerRazzSeatModel s = Model.seats[i];
                s.callChips = 0;
                s.status = s.IsEmpty ? DWPokerRazzSeatModel.StatusEnum.Empty : DWPokerRazzSeatModel.StatusEnum.Playing;
                s.ClearHoles();
                if (!s.IsEmpty)
                {
                    DWPokerRazzPlayerView v = View.GetPlayerView(s.seatNo);
                    if (v != null)
                    {
                        if(v.PlayerChipStack) v.PlayerChipStack.ChangeAmount(0, true);
						v.HideCards(View.DummySprite);
                        v.ResetActStatus();
                    }
                }
            }

            foreach (STCard c in View.CommunityCards)
            {
                c.IsDummy = true;
				c.gameObject.SetActive(false);
            }
			
			m_completeDealCard = false;

            View.CardRankWinValue = "";
            View.UpdateCardRankProgress();
            View.HighlightCommunityCardsReset();

            View.PrebetResetAction();

            CancelRequestQuickBuyIn();

            for (int i = 0; i < isTweens.Length; i++)
            {
                isTweens[i] = false;
            }
        }

        public void Stand(int seatId, string userId)
        {
            DWPokerRazzSeatModel seat = GetSeatById(seatId);
            if (seat == null || string.IsNullOrEmpty(userId) || seat.IsEmpty) return;
            if (!userId.Equals(seat.userId, StringComparison.CurrentCultureIgnoreCase)) return;

            if (seat.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;

                View.IsBuyJackpot = false;
                CancelRequestQuickBuyIn();

                DWPokerRazzPlayerView v = View.GetPlayerView(seatId);
				v.HideCards(View.DummySprite);
            }

            seat.userId = string.Empty;
            seat.userName = string.Empty;
            seat.chips = 0;
            seat.callChips = 0;
            seat.balance = 0;
            seat.status = DWPokerRazzSeatModel.StatusEnum.Empty;
            seat.PlayerView.ActivemBorderMe = false;
            if (seat.IsMe)
			{
                seat.PlayerView.ActiveTurnEffect = false;
			}
			else
			{
				seat.PlayerView.ActiveEnemyTurnEffect = false;
			}
			seat.SeatViewActive = true;
            seat.PlayerViewActive = false;
            CheckAvailableSeat();
            UpdatePlayerMeAction();
            View.LogView.AddUserLog(seatId, userId, DWLocalizationManager.GetString("LOG_STAND"));
        }

        public void ClearTimer()
        {
            for (int i = 0; i < Model.seats.Count; i++)
            {
                View.Players[i].StopNewTimer();
            }
        }

        public void ClearCurrentTurn()
        {
            for (int i = 0; i < Model.seats.Count; i++)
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
            for (int i = 0; i < Model.seats.Count; i++)
            {
                if (Model.seats[i].IsEmpty)
                    continue;
                if (Model.seats[i].seatNo == seatNo)
                {
                    Model.seats[i].isTurn = true;
                    View.Players[i].PlayTimerNew( timer );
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
            bool isMePlaying = Model.IsMePlaying;
            for (int i = 0; i < Model.seats.Count; i++)
            {
                DWPokerRazzSeatModel seat = Model.seats[i];
                seat.PlayerViewActive = !seat.IsEmpty;
                seat.SeatViewActive = !isMePlaying && seat.IsEmpty;
            }
        }
        public void ClearBetOption()
        {
            View.ClearBetOption();
        }

        public bool CheckPrebet(double callAmount)
        {
            bool flag = false;
            Model.callChips = callAmount;
            if (View.IsPrebetChecked)
            {
                switch (View.PrebetAction)
                {
                    case NOTIFY_PREBET_CHECK:
                        if (Mathf.FloorToInt((float)(Model.callChips)) == 0)
                        {
                            NetworkController.SendCheck();
                        }
                        else
                        {
                            NetworkController.SendCall();
                        }
                        View.doSetActionLoadingTime();
                        flag = true;
                        break;
                    case NOTIFY_PREBET_CHECK_OR_FOLD:
                        if (Mathf.FloorToInt((float)(Model.callChips)) == 0)
                        {
                            NetworkController.SendCheck();
                        }
                        else
                        {
                            NetworkController.SendFold();
                        }
                        View.doSetActionLoadingTime();
                        flag = true;
                        break;
                    case NOTIFY_PREBET_CALL_ANY:
                        if (callAmount > 0)
                        {
                            NetworkController.SendCall();
                        }
                        else
                        {
                            NetworkController.SendCheck();
                        }
                        View.doSetActionLoadingTime();
                        flag = true;
                        break;
                    case NOTIFY_PREBET_CALL:
                        double currentCallAmount = Model.raisedChipAmount - Model.MeCallChips;
                        if (Mathf.FloorToInt((float)(Model.callChips)) == currentCallAmount)
                        {
                            NetworkController.SendCall();
                            View.doSetActionLoadingTime();
                            flag = true;
                        }
                        break;
                    default:
                        flag = false;
                        break;
                }
                View.PrebetResetAction();
            }
            
            return flag;
        }

        public void UpdateBetOption( int numBtnIndex, string actName, double amount) {
          
            UpdatePlayerMeAction();
            View.UpdateBetOption( numBtnIndex, actName, amount );
        }

        public void BetOption(DWPokerRazzSeatModel.StatusEnum state, double chips, double callAmount = 0, double minRaise = 0, double maxRaise = 0)
        {
            
        }
        
        public void UpdatePlayerMeAction()
        {   
            bool isPlaying = Model.IsMePlaying;
            bool isMyTurn = Model.IsMyTurn;
            DWPokerRazzSeatModel.StatusEnum status = Model.MeStatus;
            bool isFolded = status == DWPokerRazzSeatModel.StatusEnum.Fold;
            bool isAllIn = status == DWPokerRazzSeatModel.StatusEnum.AllIn;
            bool isHandPlaying = isPlaying && !isFolded && !(status == DWPokerRazzSeatModel.StatusEnum.Waiting);

            if (!isPlaying) View.UpdateBuyJackpot(0);

            if (SmartfoxConnector.Instance.ConnectionType == SFSInterface.X2)
            {
                View.ActiveEmoticonButton = isPlaying;
            }
            else
            {
                View.ActiveEmoticonButton = false;
            }

			View.ActiveLogButton = isPlaying;
			View.ActiveStandUpButton = isPlaying;

			View.ActiveActionGroup = isPlaying && Model.IsMePlayingOnserver;
            View.ActiveBuyJackPotGroup = false;
            View.ActivePrebetActionBG = !isMyTurn && isHandPlaying && !isFolded && !isAllIn;

            View.ActiveActionBG = isMyTurn;
            View.RaiseOptionActive = View.RaiseOptionActive && isMyTurn && isHandPlaying && !isFolded;
        }

        public void HideBuyInTopUpDialog()
        {
            View.HideCashDialog();
        }

		public void ShowSticker( int seatNo, string pack  = null, string sticker = null )
		{
			DWPokerRazzSeatModel m = GetSeatById(seatNo);

			RuntimeAnimatorController controller = View.m_emoticonDialogView.getAnimByName(sticker);
			if(controller) m.PlayerView.playSticker( controller );
		}

        private int _requestTakeSeatId;
        public void ShowBuyInTopUpDialog(int _topUpTime = 0)
        {
            double chips = Model.MeChips;
            if(chips > 0) return;

            double minBuy = Model.minBuy;
            double maxBuy = Model.maxBuy;
            double ante = Model.anteBlind;
            double balance = Model.balance;
            View.ShowCashDialog(new DWPokerRazzCashDialogView.Params
            {
                SeatNo = _requestTakeSeatId,
                Balance = balance,
                MinBuy = minBuy,
                MaxBuy = maxBuy,
                Ante = ante,
                Time = _topUpTime,
				BuyAmount = Math.Min(balance, minBuy),
				onSubmit = _params =>
				{
					UIManage.IsLoadingModelVisible = true;
					NetworkController.SendTopUp(Math.Floor(_params.BuyAmount));
					CancelSeatRequest();
				},
				OnClose = () =>
				{
					CancelSeatRequest();
				}
			});
        }

        public void ShowHandCardValue( int seatId, int _handType, STCard.STCardData[] _cards = null)
        {
            DWPokerRazzSeatModel seat = GetSeatById(seatId);
            if (seat == null) return;

			DWPokerRazzCardProgressView.CardRankResult cardRankResult = View.GetCardRank(_handType, _cards);

			if(cardRankResult.rank < 10)
			{
				seat.PlayerView.ShowHandCardValue(DWLocalizationManager.GetString(cardRankResult.name) + " " + cardRankResult.rank);
			}
			else seat.PlayerView.ShowHandCardValue(DWLocalizationManager.GetString(cardRankResult.name));
        }	

        public void ShowBuyInDialog()
        {
			IsRequestingSeat = false;

			double minBuy = Model.minBuy;
            double maxBuy = Model.maxBuy;
            double ante = Model.anteBlind;
            double balance = Model.balance;

			View.ShowCashDialog(new DWPokerRazzCashDialogView.Params
			{
				SeatNo = _requestTakeSeatId,
				Balance = balance,
				MinBuy = minBuy,
				MaxBuy = maxBuy,
				Ante = ante,
				BuyAmount = Math.Min(balance, minBuy),
				Time = 0,
				onSubmit = _params =>
				{
					UIManage.Instance.ShowLoading(1f, true);
					NetworkController.SendTakeSeat(_params.SeatNo, Math.Round(_params.BuyAmount));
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
			DWPokerRazzCardProgressView.CardRankResult cardRankResult = View.GetCardRank(_handType, _cards);
			View.CardRankWinValue = DWLocalizationManager.GetString(cardRankResult.name);
		}

		public void CancelSeatRequest()
		{
			IsRequestingSeat = false;
			_requestTakeSeatId = -1;
		}

        void OnSeatClicked(int _seatNo)
        {
            DWSoundLoader.PlaySound("button");
            if(IsRequestingSeat) return;
            IsRequestingSeat = true;
            _requestTakeSeatId = _seatNo;
			NetworkController.SendCheckBalance();
			ShowBuyInDialog();
        }


        public void Sit(int seatId, string userId, string userName, double chips, double callChips, double balance, string avatar = "", int avatarFrame = 0, DWPokerRazzSeatModel.StatusEnum status = DWPokerRazzSeatModel.StatusEnum.Waiting)
        {
			DWPokerRazzSeatModel seat = GetSeatById(seatId);
            seat.userId = userId;
            if (string.IsNullOrEmpty(userName)) userName = userId;
            seat.userName = userName;
            seat.chips = chips;
            seat.callChips = callChips;
            seat.balance = balance;
            seat.avatar = avatar;
            seat.status = status;
            seat.SeatViewActive = false;
            seat.PlayerViewActive = true;
            seat.PlayerView.ResetActStatus();
            if (seat.PlayerView != null)
            {
                seat.PlayerView.PlayerChipStack.ChangeAmount(callChips, true);
                seat.PlayerView.PlayerName = userId;

                seat.PlayerView.HideWinner();
                seat.PlayerView.SetBuyIn(chips, false);

                string avatarUrl = DWGlobal.GetAvatarUrl(userId);
                MonoBehaviour.LoadImageWWW(avatarUrl, seat.PlayerView.Avatar, seat.PlayerView.DefaultAvatar);
                seat.PlayerView.UpdateInfo(seat.PlayerView.PlayerName, balance.ToString());

                //load frame
                seat.PlayerView.SetAvatarFrame(avatarFrame);
            }

            seat.PlayerView.ActivemBorderMe = false;
            if (seat.IsMe)
            {
                UIManage.IsLoadingModelVisible = false;
                seat.PlayerView.ActivemBorderMe = true;
            }
			
            CheckAvailableSeat();
            UpdatePlayerMeAction();
            View.LogView.AddUserLog(seatId, userId, DWLocalizationManager.GetString("LOG_SIT"));
        }

        

        public void BuyJackpot(bool isBuy, double amount)
        {
            if(isBuy) NetworkController.SendBuyJackpot(amount);
            else NetworkController.SendUnBuyJackpot();
        }

        public void OnBuyJackpot(bool isBuy, double amount)
        {
            Model.buyJackpotAmount = isBuy ? amount : 0;

            View.UpdateBuyJackpot(isBuy ? amount : 0);
        }

		public void Check()
		{
			View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.SendCheck();
		}
		public void Call()
		{
			View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.SendCall();
		}

		public void Bet()
		{
			View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.SendBet();
		}

		public void Raise()
		{
			View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.SendRaise();
		}

		public void AllIn()
		{
			View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.SendAllIn();
		}

		public void Fold()
		{
			View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.SendFold();
		}

		public void BRING_IN()
		{
			View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.Send_BRING_IN();
		}
		public void COMPLETE()
		{
			View.ActiveActionBG = false;
            View.doSetActionLoadingTime();
            NetworkController.Send_COMPLETE();
		}
		bool[] isTweens = new bool[5];

        public void PlayerAct(DWPokerRazzSeatModel.StatusEnum act, int seatNo, double amount = 0)
        {
            string message = string.Empty;
            DWPokerRazzSeatModel m = GetSeatById(seatNo);
            DWPokerRazzPlayerView v = View.GetPlayerView(seatNo);

            m.status = act;
            m.callChips += amount;
            m.chips -= amount;
            m.chips = Math.Max(0, m.chips);
            Model.currentPotAmount += amount;
            Model.isCallAmountChanged = false;
            if (m.IsMe)
            {
				//disable prebet
				View.doStopActionLoading();

                if (act.Equals(DWPokerRazzSeatModel.StatusEnum.Fold))
                {
					Model.IsGameRunning = false;
				}
            }

            switch (act)
            {
                case DWPokerRazzSeatModel.StatusEnum.BRING_IN:
					message = "BRING_IN";
					v.PostBRING_IN();
					v.PlayerChipStack.ChangeAmount(m.callChips, false);
					Model.isCallAmountChanged = true;
					break;
                case DWPokerRazzSeatModel.StatusEnum.COMPLETE:
					message = "COMPLETE";
					v.PostCOMPLETE();
					v.PlayerChipStack.ChangeAmount(m.callChips, false);
					Model.isCallAmountChanged = true;
					Model.raisedChipAmount = Model.bigBlind;
					break;
                case DWPokerRazzSeatModel.StatusEnum.Ante:
                    break;
                case DWPokerRazzSeatModel.StatusEnum.Check:
                    message = "Check";
                    v.Check();
                    DWSoundLoader.PlaySound("check_fast");
                    break;
                case DWPokerRazzSeatModel.StatusEnum.Call:
                    message = "Call";
                    v.Call();
                    v.PlayerChipStack.ChangeAmount(m.callChips, false);
                    DWSoundLoader.PlaySound("check_fast");
                    break;
                case DWPokerRazzSeatModel.StatusEnum.Bet:
                    message = "P_BET";
                    v.Bet();
                    v.PlayerChipStack.ChangeAmount(m.callChips, false);
                    DWSoundLoader.PlaySound("raise");
                    break;
                case DWPokerRazzSeatModel.StatusEnum.Raise:
                    message = "Raise";
                    v.Raise();
                    v.PlayerChipStack.ChangeAmount(m.callChips, false);
                    DWSoundLoader.PlaySound("raise");
                    break;
                case DWPokerRazzSeatModel.StatusEnum.AllIn:
                    message = "AllIn";
                    v.AllIn();
                    v.PlayerChipStack.ChangeAmount(m.callChips, false);
                    DWSoundLoader.PlaySound("raise");
                    break;
                case DWPokerRazzSeatModel.StatusEnum.Fold:
                    message = "Fold";
					v.Fold();
                    DWSoundLoader.PlaySound("fold");
					v.FoldCards(m.IsMe);
                    break;
            }

            if (!string.IsNullOrEmpty(message))
            {
                string messageCallAmount = m.callChips > 0 ? string.Format("{0}", m.callChips) : string.Empty;
                View.LogView.AddUserLog(seatNo, m.userName, string.Format("{0} {1}", DWLocalizationManager.GetString(message), messageCallAmount));
            }
            v.SetBuyIn(m.chips, true);

            //update allin value

			DWPokerRazzSeatModel.StatusEnum status = Model.MeStatus;
			bool isFolded = status == DWPokerRazzSeatModel.StatusEnum.Fold;
			bool isHandPlaying = Model.IsMePlaying && !isFolded && !(status == DWPokerRazzSeatModel.StatusEnum.Waiting);
            if (!isHandPlaying) return;
            if (Model.raisedChipAmount < m.callChips)
            {
				Model.isCallAmountChanged = true;
				Model.raisedChipAmount = m.callChips;
            }
			double currentCallAmount = Model.raisedChipAmount - Model.MeCallChips;
			View.UpdatePrebetAction(currentCallAmount, Model.MeChips, Model.isCallAmountChanged);
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            DWPokerRazzSeatModel s = GetSeatById(seatNo);
            s.PlayerView.ShowPublicMsg( message );
			View.LogView.AddChatLog(message, seatNo, s.userName);
        }

        public void OnStandUpClicked()
        {
            UIManage.IsLoadingModelVisible = true;
            NetworkController.SendStandUp();
        }

        public void ShowRunningText(string _message)
        {
            if (string.IsNullOrEmpty(_message))
                return;
            View.RunningText = _message;
        }

        public void ShowWinnerPrize( int prize )
        {
            string message = string.Empty;
            switch (prize)
            {
                case 0:
                    message = DWLocalizationManager.GetString("High_card").ToUpper();
                    break; 
                case 1:
                    message = DWLocalizationManager.GetString("one_pair").ToUpper();
                    break;
                case 2:
                    message = DWLocalizationManager.GetString("two_pairs").ToUpper();
                    break;
                case 3:
                    message = DWLocalizationManager.GetString("three_of_kinds").ToUpper();
                    break;
                case 4:
                    message = DWLocalizationManager.GetString("Straight").ToUpper();
                    break;
                case 5:
                    message = DWLocalizationManager.GetString("flush").ToUpper();
                    break;
                case 6:
                    message = DWLocalizationManager.GetString("full_house").ToUpper();
                    break;
                case 7:
                    message = DWLocalizationManager.GetString("four_of_kinds").ToUpper();
                    break;
                case 8:
                    message = DWLocalizationManager.GetString("Straight_flush").ToUpper();
                    break;
                case 9:
                    message = DWLocalizationManager.GetString("Royal_flush").ToUpper();
                    break;
            }

            View.CardRankWinValue = message;
        }

        void OnApplicationPause(bool pause)
        {
        }


		public int GetSeatNoByUserId( string userId )
		{
			int seatNo = -1;
			List<DWPokerRazzSeatModel> seats = Model.seats;
			for(int i=0; i < Model.seats.Count; i++)
			{
				DWPokerRazzSeatModel seatInfo = seats[i];
				if(string.Equals(userId, seatInfo.userId, StringComparison.OrdinalIgnoreCase))
				{
					return seatInfo.seatNo;
				}
            }
			return seatNo;
		}

		public int GetUserSeatNo()
		{
			int seatNo = -1;
			List<DWPokerRazzSeatModel> seats = Model.seats;
			for (int i = 0; i < Model.seats.Count; i++)
			{
				DWPokerRazzSeatModel seatInfo = seats[i];
				if (seatInfo.IsMe)
				{
					return seatInfo.seatNo;
				}
			}
			return seatNo;
		}

        public Coroutine TimeOutAction = null;

        public void StartTimeOutAction(float time)
        {
            if (TimeOutAction != null) MonoBehaviour.StopCoroutine(TimeOutAction);
            TimeOutAction = MonoBehaviour.StartCoroutine(SetActionTimeOut(time));
        }

        public void StopTimeOutAction()
        {
            if (TimeOutAction != null) MonoBehaviour.StopCoroutine(TimeOutAction);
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

        public void GetListRoom()
        {
            if (NetworkController != null && SmartfoxConnector.Instance.ConnectionType == SFSInterface.X2)
            {
                ((DWPokerRazzNetworkController2X)NetworkController).SendRequestListRoom();
            }
        }

        public void ChangeRoom(int _tableId)
        {
			if (Model.IsGameRunning && Model.IsMePlaying)
			{
				UIManage.ShowMessageDialog("",
					DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"),
					UIMessageDialogActionStyle.Ok, null, null, UIManage.Const.CanvasName.GENERAL);
				return;
			}
            DWPokerRazzNetworkController2X networkController = (DWPokerRazzNetworkController2X)NetworkController;
            networkController.SendChangeRoomById(_tableId);
        }

        public void ClearSeats()
        {
            foreach (DWPokerRazzSeatModel seat in Model.seats)
            {
				if (seat == null) return;
                UIManage.IsLoadingModelVisible = false;
                seat.userId = string.Empty;
                seat.userName = string.Empty;
                seat.chips = 0;
                seat.callChips = 0;
                seat.balance = 0;
                seat.status = DWPokerRazzSeatModel.StatusEnum.Empty;
                seat.SeatViewActive = false;
                if (seat.PlayerView != null)
                {
                    if (seat.PlayerView.PlayerChipStack)
                    {
                        seat.PlayerView.PlayerChipStack.ChangeAmount(0, false);
                    }
                    seat.PlayerViewActive = false;
                    seat.PlayerView.PlayerName = seat.userId;

                    seat.PlayerView.HideWinner();
                    seat.PlayerView.SetBuyIn(seat.chips, false);

                    seat.PlayerView.m_avatar.sprite = seat.PlayerView.DefaultAvatar;
                    seat.PlayerView.UpdateInfo(seat.PlayerView.PlayerName, seat.balance.ToString());
                    seat.PlayerView.ActivemBorderMe = false;
                }
            }
            CheckAvailableSeat();
            UpdatePlayerMeAction();
        }

        public void ClearCards()
        {
            StopCoroutShowMeHoleCard();

            for (int i = 0; i < Model.seats.Count; i++)
            {
                DWPokerRazzSeatModel s = Model.seats[i];
                s.ClearHoles();
                if (!s.IsEmpty)
                {
                    DWPokerRazzPlayerView v = View.GetPlayerView(s.seatNo);
                    if (v != null)
                    {
						v.HideCards(View.DummySprite);
                    }
                }
            }
        }

		public void AutoTakeSit()
		{
			if (DWGlobal.Instance.IsJoinRoomAutoSitMode)
			{
				DWGlobal.Instance.IsJoinRoomAutoSitMode = false;
				List<DWPokerRazzSeatModel> seats = Model.seats;
				for (int i = 0; i < Model.seats.Count; i++)
				{
					DWPokerRazzSeatModel seatInfo = seats[i];
					if (seatInfo.IsEmpty)
					{
						OnSeatClicked(seatInfo.seatNo);
						break;
					}
				}
			}
		}

		public void SetPlayerWinOdds(int seatNo, double drawOdds, double loseOdds, double winOdds, bool active = true)
		{
			DWPokerRazzPlayerView playerView = View.GetPlayerView(seatNo);
			if(playerView !=null)
			{
				playerView.SetWinOdds(drawOdds, loseOdds, winOdds, active);
			}
		}

		public void ClearPlayerOdds()
		{
			foreach (DWPokerRazzPlayerView player in View.Players)
			{
				player.SetWinOdds(0, 0, 0, false);
			}
		}

		#endregion

		#region Orientation
		string currentOrientation = "landscape";
		int maxPlayerLayouts;

		public void ApplyLayouts(int maxPlayer)
		{
#if UNITY_ANDROID
			string suffix = currentOrientation == "portrait" ? "portrait": string.Empty ;
#else
			string suffix = string.Empty;
#endif
			string layout = string.Format("{0}{1}", maxPlayer.ToString(), suffix);
			View.PlayerLayout.ApplyLayout(layout);
			View.ChipStackLayout.ApplyLayout(layout);
			View.DealerButtonLayout.ApplyLayout(layout);
			View.DummyCardsLayout.ApplyLayout(layout);
			View.PotLayouts.ApplyLayout(layout);

			maxPlayerLayouts = maxPlayer;

#if UNITY_ANDROID
			suffix = currentOrientation == "portrait" ? "portrait" : "landscape";
#else
			suffix = currentOrientation;
#endif
			View.UILayouts.ApplyLayout(suffix);

			UpdateDealerButtonPosition(_seatNoDealer);

			foreach (DWPokerRazzPlayerView player in View.Players)
			{
				player.refreshChipStack();
			}
			foreach (STChipStack pot in View.Pots)
			{
				if (pot) pot.ChangeAmount(pot.Chips, false);
			}
		}

		Coroutine coroutineForceVerticle = null;
		Coroutine coroutineForceHorizontal = null;

		public void OnChangeOrientationClicked()
		{
			if (currentOrientation == "portrait")
			{
				if (coroutineForceHorizontal != null) MonoBehaviour.StopCoroutine(coroutineForceHorizontal);
				coroutineForceHorizontal = MonoBehaviour.StartCoroutine(ForceHorizontal());
			}
			else
			{
				if (coroutineForceVerticle != null) MonoBehaviour.StopCoroutine(coroutineForceVerticle);
				coroutineForceVerticle = MonoBehaviour.StartCoroutine(ForceVerticle());
			}
		}

		IEnumerator ForceVerticle()
		{
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
				currentOrientation = "portrait";
				ApplyLayouts(maxPlayerLayouts);
				yield break;
			}
			while (Screen.orientation != ScreenOrientation.Portrait)
			{
				DW.Utils.ForceSceneOrientation(ScreenOrientation.Portrait);
				yield return new WaitForSeconds(0.1f);
				if (Application.platform == RuntimePlatform.WindowsEditor) break;
			}
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			currentOrientation = "portrait";

			ApplyLayouts(maxPlayerLayouts);
		}

		IEnumerator ForceHorizontal()
		{
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
				currentOrientation = "landscape";
				ApplyLayouts(maxPlayerLayouts);
				yield break;
			}
			while (Screen.orientation != ScreenOrientation.LandscapeLeft)
			{
				DW.Utils.ForceSceneOrientation(ScreenOrientation.LandscapeLeft);

				yield return new WaitForSeconds(0.1f);
				if (Application.platform == RuntimePlatform.WindowsEditor) break;
			}
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			currentOrientation = "landscape";

			ApplyLayouts(maxPlayerLayouts);
		}

        #endregion

		#region AvatarFrame


		public void OnLoadAvaFrame(int[] frame, int usedFrameId)
		{
			View.AvatarFrameView.OnLoadResource(frame, usedFrameId);

		}
		public void SetAvaFrame(int frameId)
		{
			if (NetworkController != null && SmartfoxConnector.Instance.ConnectionType == SFSInterface.X2)
			{
				((DWPokerRazzNetworkController2X)NetworkController).SendSetAvaFrame(frameId);
			}
		}

		#endregion

	}
}

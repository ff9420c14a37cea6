/*
 * Runs one poker dice table scene: it receives server events through its network interface and UI
 * events through OnNotification, then updates the seat and table model and asks the views to show
 * the result. Awake builds the model, the view and an SFS2X network interface. Start then joins
 * the room and starts a ping every 60 seconds. Most server-driven methods first resolve a seat by
 * seat number or user id through Model and do nothing when no seat matches. Coroutines run on the
 * EmptyBehaviour that InitTrans finds or adds. The IsDealing flag links the deal animation to the
 * card reveals that wait for it, and the exit flags stop RequestExitToLobby from running twice.
 */
namespace Valvanix.Controller.Games.PokerDice.Controller {
    using CodeLib;
    using Valvanix.Controller.Games.PokerDice.Model;
    using Valvanix.Controller.Games.PokerDice.Network;
    using Valvanix.Controller.Games.PokerDice.View;
    using Valvanix.Manager;
    using Valvanix.View;
    using com.kleberswf.lib.core;
    using Frameworks.Casino;
    using SmartFox;
    using Ralnerex.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Game controller for the table scene. It keeps the model, the view and the network interface
    /// together, and it is the single entry point that both the network layer and UI notifications
    /// call into.
    /// </summary>
    public class PokerDiceGameController : UnityTransform, IBaseController
    {
        public PokerDiceGameView View;
        public PokerDiceGameModel Model;
        public PokerDiceGameNetworkInterface Network;
        public const string POOL_NAME = "PokerDice";
        /// <summary>
        /// GetColorName gives seat numbers 0 through 7 their own colour, which covers this many
        /// seats.
        /// </summary>
        public const int MAX_PLAYER = 8;
        /// <summary>
        /// Notification names that OnNotification compares against p_event.
        /// </summary>
        public const string NOTIFY_BUY_JACKPOT_CLICKED = "buyjackpot@change";
        public const string NOTIFY_EMOTICON_DIALOG = "menu_Emoticon@click";
        public const string NOTIFY_LOG_CLICKED = "log@click";
        public const string NOTIFY_EMOTICON_SELECT = "sticker@click";
        public const string NOTIFY_JACKPOT_INFO = "jackPotInfo@click";
        /// <summary>
        /// Only "portrait" or "landscape" is ever assigned. ApplyLayouts builds layout template
        /// names from it.
        /// </summary>
        private string currentOrientation = "landscape";
        /// <summary>
        /// Player count from the last ApplyLayouts call, reused when the orientation flips. It
        /// starts at 0, so an orientation change before any ApplyLayouts call applies the "0" or
        /// "0portrait" template.
        /// </summary>
        private int maxPlayerLayouts;
        /// <summary>
        /// These handles let a repeated request in the same direction stop the coroutine that is
        /// still running before a new one starts.
        /// </summary>
        private Coroutine coroutineForceVerticle = null;
        private Coroutine coroutineForceHorizontal = null;

        /// <summary>
        /// Returns the network interface only when it is the SFS2X implementation, otherwise null,
        /// so callers can test for that transport without casting.
        /// </summary>
        public PokerDiceGameNetworkSFS2X NetworkSFS2X
        {
            get
            {
                if (this.Network is PokerDiceGameNetworkSFS2X)
                    return ((PokerDiceGameNetworkSFS2X)Network);
                else
                    return null;
            }
        }

        /// <summary>
        /// Set true when a deal animation starts and false in its completion callback.
        /// ShowCardsYield waits on it so dealt cards are not overwritten mid-animation.
        /// </summary>
        public bool IsDealing { get; set; }
        public bool IsConnectionLost { get; set; }
        /// <summary>
        /// Stays true after the first exit request so later requests are ignored, until
        /// CancelRequestExit clears it.
        /// </summary>
        public bool IsRequestExitToLobby { get; set; }
        public bool IsExitToLobbyRunning { get; set; }

        /// <summary>
        /// The model, view and network are built here so they exist before Start calls
        /// Network.Joined.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            this.OnSceneLoaded();
        }

        /// <summary>
        /// Joining must come first; the ping loop then calls Network.Ping right away and every 60
        /// seconds after that.
        /// </summary>
        public override void Start()
        {
            base.Start();
            this.Network.Joined();
            MonoBehaviour.StartCoroutine(this.IntervalPing());
        }

        /// <summary>
        /// Destroys the SmartFox network object when there is one and stops the session extension
        /// that OnSceneLoaded started.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (this.Network != null)
                ((SmartFoxController)Network).OnDestroy();
            UIManage.Instance.StoptExtendSession();
        }

        /// <summary>
        /// Reuses an EmptyBehaviour already on the game object, or adds one, as the host for every
        /// coroutine this controller starts.
        /// </summary>
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            this.MonoBehaviour = (base.gameObject.GetComponent<EmptyBehaviour>() ?? base.gameObject.AddComponent<EmptyBehaviour>());
        }

        /// <summary>
        /// Handles the five names declared above, then passes every notification, handled or not,
        /// on to TableListView so the table list can react to its own events.
        /// </summary>
        public void OnNotification(string p_event, object p_target, params object[] p_data)
        {
            switch (p_event)
            {
                case NOTIFY_LOG_CLICKED:
                    this.View.LogView.Show();
                    break;
                case NOTIFY_BUY_JACKPOT_CLICKED:
                    RequestBuyJackpot();
                    break;
                case NOTIFY_EMOTICON_DIALOG:
                    // The emoticon dialog opens only while the room's emoticon button is
                    // interactable, so a disabled button also blocks this notification.
                    if (View.RoomView.btnEmoticon.interactable)
                        this.View.EmoticonView.Show();
                    break;
                case NOTIFY_JACKPOT_INFO:
                    this.View.RoomView.ToggleJackpotContentActive();
                    break;
                case NOTIFY_EMOTICON_SELECT:
                    // The first data item is turned into a string. RequestSendEmoticon then drops
                    // it when it is null or empty.
                    RequestSendEmoticon(Convert.ToString(p_data[0]));
                    break;
            }
            this.View.TableListView.OnNotification(p_event, p_target, p_data);
        }

        /// <summary>
        /// Builds the model, then the view. It clears the view, attaches it as a child, and starts
        /// the ping signal and the session extension. Only after that does it pick the network
        /// implementation.
        /// </summary>
        public void OnSceneLoaded()
        {
            this.Model = new PokerDiceGameModel(this);
            this.View = new PokerDiceGameView(this, base.transform);
            this.View.ClearView();
            base.AddChild(this.View);
            this.View.RoomView.StartPingSignal();
            UIManage.Instance.StartExtendSession();

            // Only SFS2X is supported. With any other connection type Network stays unset, and the
            // dialog's OK handler calls RequestExitToLobby, which then loads the lobby scene
            // directly because there is no valid SmartFox controller.
            if (Singleton<SmartfoxConnector>.Instance.ConnectionType == SFSInterface.SFS2X)
            {
                this.Network = new PokerDiceGameNetworkSFS2X(this);
            }
            else
            {
                BELMEZA.Error("Unsupported connection type!");
                UIManage.ShowMessageDialog("Error", "", UIMessageDialogActionStyle.Ok, cb =>
                {
                    RequestExitToLobby();
                });                
            }
        }

        /// <summary>
        /// Clears the hand visuals and zeroes the pot. ShowTotalPot(false) then refreshes the pot
        /// display to zero and hides it.
        /// </summary>
        public void ClearHand()
        {
            this.View.ClearHand();
            this.Model.totalPot = 0;
            ShowTotalPot(false);
        }

        public void ClearView()
        {
            this.View.ClearView();
            ShowTotalPot(false);
        }

        /// <summary>
        /// Builds the layout template name from the player count and orientation. For example, 6 in
        /// portrait gives "6portrait" and 6 in landscape gives "6". That name is applied to each
        /// seat, card, player, chip and dealer layout group.
        /// </summary>
        public void ApplyLayouts(int maxPlayer)
        {
            string orientation = currentOrientation == "portrait" ? "portrait" : String.Empty;
            string templateName = string.Format("{0}{1}", maxPlayer.ToString(), orientation);
            View.seatLayout.ApplyLayout(templateName);
            View.cardLayout.ApplyLayout(templateName);
            View.playerLayout.ApplyLayout(templateName);
            View.animChipLayout.ApplyLayout(templateName);
            View.chipStackLayout.ApplyLayout(templateName);
            View.totalPointLayout.ApplyLayout(templateName);
            View.dealerButtonLayout.ApplyLayout(templateName);
            maxPlayerLayouts = maxPlayer;

            // The overall UI layout uses an explicit "landscape" name instead of the empty suffix
            // used for the seat templates.
            orientation = currentOrientation == "portrait" ? "portrait" : "landscape";
            View.UILayout.ApplyLayout(orientation);
            // Chip stacks are refreshed after their layouts move, so they redraw at the new
            // positions.
            foreach (PokerDiceSeatView seat in View.Seats)
            {
                seat.refreshChipStack();
            }

            // Resets the seat swap state and then rotates the local player's seat into the main
            // position again. Seat number 0 is never swapped, the same as in TakeSit.
            View.resetIndexSwapSave();
            if (Model.MeSeatNo > 0) View.SwapSeatToMainSeat(Model.MeSeatNo);
        }        

        /// <summary>
        /// Flips the orientation: from portrait it forces landscape, otherwise portrait. Any
        /// running coroutine for the same direction is stopped first so two never poll at once.
        /// </summary>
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

        /// <summary>
        /// In the Windows editor it switches layouts at once. Elsewhere it asks for portrait every
        /// 0.1 seconds until Screen.orientation reports it, waits two end-of-frame yields, and only
        /// then records the new orientation and reapplies the layouts for maxPlayerLayouts.
        /// </summary>
        private IEnumerator ForceVerticle()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                currentOrientation = "portrait";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }
            while (Screen.orientation != ScreenOrientation.Portrait)
            {
                BELMEZA.Utils.ForceSceneOrientation(ScreenOrientation.Portrait);
                yield return new WaitForSeconds(0.1f);
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    break;
                }
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            currentOrientation = "portrait";
            ApplyLayouts(maxPlayerLayouts);
        }

        /// <summary>
        /// Mirror of ForceVerticle that targets LandscapeLeft and records "landscape" before
        /// reapplying the layouts.
        /// </summary>
        private IEnumerator ForceHorizontal()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                currentOrientation = "landscape";
                ApplyLayouts(maxPlayerLayouts);
                yield break;
            }
            while (Screen.orientation != ScreenOrientation.LandscapeLeft)
            {
                BELMEZA.Utils.ForceSceneOrientation(ScreenOrientation.LandscapeLeft);
                yield return new WaitForSeconds(0.1f);
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    break;
                }
            }            
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            currentOrientation = "landscape";
            ApplyLayouts(maxPlayerLayouts);
        }

        /// <summary>
        /// Deals to every seat view. Each card is activated as it arrives and IsDealing clears when
        /// the shuffle view reports completion. The shuffle sound plays right away, without waiting
        /// for the animation.
        /// </summary>
        public void DealCards()
        {
            IsDealing = true;
            View.ShuffleView.DealCards(
                View.Seats, 
                (player, card) =>
                {
                    card.gameObject.SetActive(true);                    
                },
                () =>
                {
                    IsDealing = false;
                },
                1.0f
            );

            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Seat numbers that have no seat view are skipped, so only resolvable seats receive cards.
        /// </summary>
        public void DealCards(List<int> seatNoList)
        {
            List<PokerDiceSeatView> playerViews = new List<PokerDiceSeatView>();
            foreach (int seatNo in seatNoList)
            {
                PokerDiceSeatView view = View.GetSeatBySeatNo(seatNo);
                if (view != null)
                {
                    playerViews.Add(view);
                }
            }
            IsDealing = true;
            View.ShuffleView.DealCards(
                playerViews,
                (player, card) =>
                {
                    card.gameObject.SetActive(true);
                },
                () =>
                {
                    IsDealing = false;
                },
                1.0f
            );

            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Same deal flow as the other overloads, using seat views the caller has already resolved.
        /// </summary>
        public void DealCards(List<PokerDiceSeatView> playerViews)
        {
            IsDealing = true;
            View.ShuffleView.DealCards(
                playerViews,
                (player, card) =>
                {
                    card.gameObject.SetActive(true);
                },
                () =>
                {
                    IsDealing = false;
                },
                1.0f
            );

            DWSoundLoader.PlaySound("shuffle");
        }

        /// <summary>
        /// Shows the cards on the seat view with no deal animation and without touching IsDealing.
        /// isDummy is passed through to ShowCards unchanged.
        /// </summary>
        public void DealCardsImmediately(int seatNo, List<DiceCard.DiceCardData> cards, bool isDummy = false)
        {
            PokerDiceSeatModel playerModel = this.Model.GetSeatBySeatNo(seatNo);
            if (playerModel != null)
            {
                playerModel.SeatView.ShowCards(cards, isDummy);
            }
        }

        /// <summary>
        /// The chip animation runs as a coroutine so the bet can show for a second before the chips
        /// move to the pot.
        /// </summary>
        public void Bet(string userId, int seatNo, double betAmount)
        {
            PokerDiceSeatModel seatModel = this.GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                MonoBehaviour.StartCoroutine(IEShowPlayerBet(seatModel, betAmount));
            }
        }

        /// <summary>
        /// Shows the bet on the seat, then after one second sets the pot stack to Model.totalPot as
        /// it stands then; betAmount is not added to the pot here. MoveChipToPot then clears the
        /// seat's stack and animates its chips.
        /// </summary>
        private IEnumerator IEShowPlayerBet(PokerDiceSeatModel seatModel, double betAmount)
        {
            seatModel.SeatView.ShowBet(betAmount);

            yield return new WaitForSeconds(1f);
            this.View.RoomView.totalpotChipStack.ChangeAmount(this.Model.totalPot, false);
            MoveChipToPot(seatModel.seatNo);
        }

        /// <summary>
        /// When showing, the stack is activated before the update, because UpdataTotalPotChipStack
        /// does nothing on an inactive object. When hiding, the pot is zeroed and redrawn while
        /// still active, and only then deactivated.
        /// </summary>
        public void ShowTotalPot(bool active)
        {
            if (active)
            {
                this.View.RoomView.totalpotChipStack.gameObject.SetActive(active);
                UpdataTotalPotChipStack();
            }
            else
            {
                this.Model.totalPot = 0;
                UpdataTotalPotChipStack();
                this.View.RoomView.totalpotChipStack.gameObject.SetActive(active);               
            }

        }

        /// <summary>
        /// Skips the update while the pot stack is inactive in the hierarchy, so the amount is only
        /// pushed once it is visible.
        /// </summary>
        public void UpdataTotalPotChipStack()
        {
            if(this.View.RoomView.totalpotChipStack.gameObject.activeInHierarchy)
                this.View.RoomView.totalpotChipStack.ChangeAmount(this.Model.totalPot,false);
        }

        /// <summary>
        /// Records the buy-in, user and balance on the seat model before updating the seat view.
        /// For the local user it also hides the empty-seat panels, shows the emoticon and log
        /// buttons, enables stand-up, and shows the auto-last-bet toggle only to non-dealers
        /// (turning it off for the dealer).
        /// </summary>
        public void TakeSit(string userId, int seatNo, string avatar, double buyIn, double balance)
        {
            PokerDiceSeatModel seatModel = this.GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.buyIn = buyIn;
                seatModel.userId = userId;
                seatModel.balance = balance;
                seatModel.SeatView.TakeSit(userId, balance, avatar);
                if (userId == DWGlobal.Instance.UserId)
                {
                    UpdateSeatVisible();
                    this.View.RoomView.ShowEmoLogBtn();
                    this.View.MenuView.btnStandUp.interactable = true;
                    if (seatModel.IsDealer)
                    {
                        View.RoomView.togAutoLastBet.isOn = false;
                        View.RoomView.togAutoLastBet.gameObject.SetActive(false);
                    }
                    else
                        View.RoomView.togAutoLastBet.gameObject.SetActive(true);

                    // A nonzero seat is rotated into the main position only after earlier swaps
                    // are reverted, so the rotation starts from the default seat order.
                    if (seatNo != 0)
                    {
                        this.View.RevertSeatPos();
                        this.View.SwapSeatToMainSeat(seatNo);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the seat's buy-in, user and balance and clears its view. If the local user has no
        /// seat afterwards, the freed seat's join panel is shown. When the local user is the one
        /// leaving, the seated-only controls are hidden and the seat positions are reverted.
        /// </summary>
        public void StandUp(string userId, int seatNo)
        {
            var seatModel = this.GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.buyIn = 0;
                seatModel.userId = string.Empty;
                seatModel.balance = 0;
                seatModel.SeatView.StandUp();
                // find me seat
                PokerDiceSeatModel mySeat = this.GetSeatByUserId(DWGlobal.Instance.UserId);
                if (mySeat == null)
                {
                    seatModel.SeatView.panSeatView.gameObject.SetActive(true);
                }
                if (userId == DWGlobal.Instance.UserId)
                {
                    UpdateSeatVisible();
                    this.View.RoomView.HideBuyJackpotBar();
                    this.View.MenuView.btnStandUp.interactable = false;
                    this.View.RoomView.HideEmoLogBtn();
                    this.View.RevertSeatPos();
                }
            }
        }

        public void ShowTimer(int timer, Action onComplete = null)
        {
            this.View.RoomView.ShowTimer(timer, onComplete);
        }

        public void HideTimer()
        {
            this.View.RoomView.HideTimer();
        }

        /// <summary>
        /// Only a positive amount is shown and logged; zero or negative results do nothing. The log
        /// line is the coloured name, the localized win word, the amount, a yellow fee in brackets
        /// when the fee is above zero, and logCard.
        /// </summary>
        public void ShowWinLose(int seatNo, double winLoseAmount, double feeAmount = 0.0f, string logCard = "")
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                if (winLoseAmount > 0)
                {
                    seatModel.SeatView.ShowWinnner(winLoseAmount, feeAmount);
                    string feeStr = feeAmount > 0 ? string.Format("<color=#FBFD43FF>({0})</color>", BELMEZA.Utils.ConvertToCurrencyWithoutFloating(feeAmount)) : "";
                    this.AddLog(string.Format("{0} {1} {2} {3} {4}", GetColorName(seatModel.userId), DWLocalizationManager.GetString("LOG_WIN"), BELMEZA.Utils.ConvertToCurrencyWithoutFloating(winLoseAmount), feeStr, logCard));
                }
            }
        }

        /// <summary>
        /// Reveals the cards and the point total right away. ShowCards does the same but first
        /// waits for any deal animation.
        /// </summary>
        public void ShowDiceCards(int seatNo, int totalPoint, List<DiceCard.DiceCardData> cards)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.UpdateCards(cards);
                seatModel.SeatView.ShowCards(cards);
                seatModel.SeatView.ShowTotalPoint(totalPoint);
            }
        }

        /// <summary>
        /// Delegates to ShowCardsYield so the reveal does not cut into a running deal animation.
        /// </summary>
        public void ShowCards(int seatNo, int totalPoint, List<DiceCard.DiceCardData> cards)
        {
            MonoBehaviour.StartCoroutine(ShowCardsYield(seatNo, totalPoint, cards));
        }

        /// <summary>
        /// The card panel opens only when the local user has a seat.
        /// </summary>
        public void ShowCardView()
        {
            var meSeat = this.Model.Me;
            if (meSeat != null)
            {
                View.CardView.Show();
            }
        }

        public void HideCardView()
        {
            View.CardView.Hide();
        }

        public void ShowChatMessage(int seatNo, string message)
        {
            PokerDiceSeatModel seatModel = this.GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.SeatView.ShowChat(message);
            }
        }

        public void ShowEmoticon(int seatNo, string pack, string emo)
        {
            PokerDiceSeatModel seatModel = this.GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.SeatView.ShowEmoticon(pack, emo);
            }
        }

        /// <summary>
        /// Only acts when the purchase belongs to the local user. A dealer sees the amount split
        /// across the other players, for example 300 with 4 players shows "100 X 3". The division
        /// is integer, so 301 also shows "100 X 3".
        /// </summary>
        public void ShowBoughtJackpot(string userId, int seatNo, long amount, int  totalPlayer)
        {
            PokerDiceSeatModel me = this.Model.Me;
            if (me != null && me.userId == userId)
            {
                string jackpotText;
                if(me.IsDealer)
                {
                    jackpotText = string.Format(
                        "{0}: {1}",
                        DWLocalizationManager.GetString("Buy_JP"),
                        Convert.ToString(amount / (totalPlayer - 1)) + " X " + (totalPlayer - 1).ToString()
                    );
                }
                else
                {
                    jackpotText = string.Format(
                        "{0}: {1}",
                        DWLocalizationManager.GetString("Buy_JP"),
                        Convert.ToString(amount)
                    );
                }
                this.View.RoomView.ShowBoughtJackpot(jackpotText);
            }
        }

        /// <summary>
        /// The banner shows the user id, and on a second line the localized prize name in cyan,
        /// next to the amount formatted without decimals.
        /// </summary>
        public void ShowJackpotWinner(string userid, int seatNo, double amount, int prizeType, string prizeName)
        {
            this.View.RoomView.ActiveJackpotReward(true, string.Format("{0}\n<color='#00FFFF'>{1}</color>", userid, DWLocalizationManager.GetString(prizeName)),DWUtils.ConvertToCurrencyWithoutFloating(amount));
        }

        public void HideJackpotWinner()
        {
            this.View.RoomView.ActiveJackpotReward(false, string.Empty, string.Empty);
        }

        /// <summary>
        /// Subtracts the amount from the pot, redraws the pot stack, and animates that amount from
        /// the pot to the seat's balance text. When the pot reaches zero or below, the stack is
        /// hidden half a second later.
        /// </summary>
        public void MoveChipToPlayer(int seatNo, double amount)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (this.View.RoomView.totalpotChipStack != null && seatModel != null)
            {
                Model.totalPot -= amount;
                this.View.RoomView.totalpotChipStack.ChangeAmount(Model.totalPot,false);
                this.View.RoomView.totalpotChipStack.MoveChipsAndDespawn(
                    this.View.RoomView.totalpotChipStack.transform,
                    seatModel.SeatView.txtBalance.transform,
                    amount,
                    5
                );

                if (Model.totalPot <= 0) MonoBehaviour.StartCoroutine(HideToTalPotYied(0.5f, Model.totalPot));
            }
        }

        /// <summary>
        /// Checks the pot value captured when the coroutine started, not the current one, before
        /// hiding the stack.
        /// </summary>
        private IEnumerator HideToTalPotYied(float time,double value)
        {
            yield return new WaitForSeconds(time);
            if (value <= 0) this.View.RoomView.totalpotChipStack.gameObject.SetActive(false);
        }

        /// <summary>
        /// Zeroes the seat's bet stack and its _refreshBetAmount before animating the chips toward
        /// the pot stack. The pot total itself is not changed here.
        /// </summary>
        public void MoveChipToPot(int seatNo)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (this.View.RoomView.totalpotChipStack != null && seatModel != null)
            {              
                seatModel.SeatView.chipStack.ChangeAmount(0,false);
                seatModel.SeatView._refreshBetAmount = 0;

                seatModel.SeatView.MoveChip(
                    this.View.RoomView.totalpotChipStack.transform,
                    100
                );
            }
        }

        /// <summary>
        /// Needs both a dealer and the seat. It clears the seat's bet and animates its chips to the
        /// dealer's balance text.
        /// </summary>
        public void MoveChipToDealer(int seatNo)
        {
            var dealerModel = Model.Dealer;
            var seatModel = GetSeatBySeatNo(seatNo);
            if (dealerModel != null && seatModel != null)
            {
                seatModel.SeatView.chipStack.ChangeAmount(0, false);
                seatModel.SeatView._refreshBetAmount = 0;

                seatModel.SeatView.MoveChip(
                    dealerModel.SeatView.txtBalance.transform,
                    100
                );
            }
        }

        /// <summary>
        /// Clears the player's bet stack, then animates chips from the dealer's seat view to the
        /// player's balance text.
        /// </summary>
        public void MoveChipFromDealer(int seatNo)
        {
            var dealerModel = Model.Dealer;
            var seatModel = GetSeatBySeatNo(seatNo);
            if (dealerModel != null && seatModel != null)
            {
                seatModel.SeatView.chipStack.ChangeAmount(0, false);
                seatModel.SeatView._refreshBetAmount = 0;

                dealerModel.SeatView.MoveChip(
                    seatModel.SeatView.txtBalance.transform,
                    100
                );
            }
        }

        public void OnTutorialRequest()
        {
            this.View.RoomView.ShowTutorialDialog(true);
        }

        /// <summary>
        /// Updates only model fields; no view is refreshed here.
        /// </summary>
        public void UpdateRoomInfo(string tableName, int maxPlayer, double minBuy, double maxBuy)
        {
            this.Model.tableName = tableName;
            this.Model.maxPlayer = maxPlayer;
            this.Model.minBuy = minBuy;
            this.Model.maxBuy = maxBuy;
        }

        public void UpdateRoomTitle(string title)
        {
            this.View.RoomView.txtRoomTitle.text = title;
        }

        /// <summary>
        /// Shows the localized period label in upper case followed by the number, for example
        /// "&lt;label&gt;: 12".
        /// </summary>
        public void UpdatePeriod(int period)
        {
            this.Model.period = period;
            this.View.RoomView.txtGameNo.text = DWLocalizationManager.GetString("P_PER").ToUpperInvariant() + ": " + period.ToString();
        }

        /// <summary>
        /// The model and the room view's dealer marker are updated together, so both show the same
        /// dealer.
        /// </summary>
        public void UpdateDealer(int dealerSeatNo)
        {
            this.Model.dealerSeatNo = dealerSeatNo;
            this.View.RoomView.UpdateDealer(dealerSeatNo);
        }

        public void UpdateGamePlaying(bool isPlaying)
        {
            this.Model.isPlaying = isPlaying;
        }

        public void UpdateUserPlaying(string userId, bool isPlaying)
        {
            var seatModel = this.GetSeatByUserId(userId);
            if (seatModel != null)
            {
                seatModel.isPlaying = isPlaying;
            }
        }

        /// <summary>
        /// Waiting text appears only while dealerSeatNo is -1. Once a dealer exists the text is
        /// hidden and the argument is ignored.
        /// </summary>
        public void UpdateWaitingMessage(string waitingText)
        {
            if (this.Model.dealerSeatNo == -1)
            {
                this.View.RoomView.ShowWaitingText(waitingText, true);
            }
            else
            {
                this.View.RoomView.HideWaitingText();
            }
        }

        public void UpdateUserInfo(string userId, double balance)
        {
            this.View.RoomView.txtUserId.text = userId;
            this.View.RoomView.txtBalance.text = BELMEZA.Utils.ConvertToCurrencyWithoutFloating(balance);
        }

        public void UpdateGlobalJackpot(double globalJackpot)
        {
            this.View.RoomView.txtGlobalJackpot.text = BELMEZA.Utils.ConvertToCurrencyWithoutFloating(globalJackpot);
        }

        /// <summary>
        /// The array is copied into a new list before it is passed to the room view.
        /// </summary>
        public void UpdateJackpotPayouts(double[] payouts)
        {
            this.View.RoomView.UpdateJackpotPayouts(new List<double>(payouts));
        }

        /// <summary>
        /// A null or empty string leaves the previous running text in place.
        /// </summary>
        public void UpdateRunningText(string runningText)
        {
            if (!string.IsNullOrEmpty(runningText))
            {
                this.View.RunnigTextView.Value = runningText;
            }
        }

        /// <summary>
        /// Clears the table's playing flag and each seat's playing flag. Balances, cards and seat
        /// owners are left unchanged.
        /// </summary>
        public void UpdateFinish()
        {
            this.Model.isPlaying = false;
            for (int i = 0; i < this.Model.Seats.Count; i++)
            {
                this.Model.Seats[i].isPlaying = false;
            }            
        }

        /// <summary>
        /// The seat model always stores the cards, but the card panel is refreshed only for the
        /// local user's seat.
        /// </summary>
        public void UpdateCardView(int seatNo, List<DiceCard.DiceCardData> cards)
        {
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.UpdateCards(cards);
                if (seatModel.IsMe)
                {
                    this.View.CardView.UpdateCards(cards);
                }
            }
        }

        /// <summary>
        /// Spectators see the join panel on each empty seat. Once the local user is seated, every
        /// join panel is hidden.
        /// </summary>
        public void UpdateSeatVisible()
        {
            var seats = this.View.Seats;
            // let check all seat
            // if current has no player, show it
            bool isSpectator = this.Model.Me == null;
            for (int i = 0; i < seats.Count; i++)
            {
                if (isSpectator)
                {
                    seats[i].panSeatView.gameObject.SetActive(seats[i].SeatModel.IsEmpty);
                }
                else
                {
                    seats[i].panSeatView.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The seat view animates from the old balance to the new one. When the seat is the local
        /// user's, the global balance and the room balance display are updated too.
        /// </summary>
        public void UpdateBalanceBySeatNo(int seatNo, double newBalance)
        {
            PokerDiceSeatModel seatModel = this.GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                double prevBalance = seatModel.balance;
                seatModel.balance = newBalance;
                seatModel.SeatView.UpdateBalance(prevBalance, newBalance);
                // my balance
                if (seatModel.userId == DWGlobal.Instance.UserId)
                {
                    prevBalance = DWGlobal.Instance.Balance;
                    DWGlobal.Instance.Balance = newBalance;
                    this.View.RoomView.UpdateBalance(prevBalance, newBalance);
                }
            }
        }

        /// <summary>
        /// Like UpdateBalanceBySeatNo, but the seat is found by user id, and for the local user
        /// Model.Me.buyIn is also set to the new balance.
        /// </summary>
        public void UpdateBalanceByUserId(string userId, double newBalance)
        {
            PokerDiceSeatModel seatModel = this.GetSeatByUserId(userId);
            if (seatModel != null)
            {
                double prevBalance = seatModel.balance;
                seatModel.balance = newBalance;
                seatModel.SeatView.UpdateBalance(prevBalance, newBalance);
                // my balance
                if (seatModel.userId == DWGlobal.Instance.UserId)
                {
                    prevBalance = DWGlobal.Instance.Balance;
                    DWGlobal.Instance.Balance = newBalance;
                    this.View.RoomView.UpdateBalance(prevBalance, newBalance);
                    this.Model.Me.buyIn = newBalance;
                }
            }
        }

        /// <summary>
        /// The seat is updated only when its user matches userId, so a seat number that has changed
        /// hands is ignored. The local user's global balance is still updated in that case, and for
        /// spectators buyIn is set only when Model.Me exists.
        /// </summary>
        public void UpdateBalance(string userId, int seatNo, double newBalance)
        {
            PokerDiceSeatModel seatModel = this.GetSeatBySeatNo(seatNo);
            double prevBalance;
            if (seatModel != null && seatModel.userId == userId)
            {
                prevBalance = seatModel.balance;
                seatModel.balance = newBalance;
                seatModel.SeatView.UpdateBalance(prevBalance, newBalance);
            }
            // my balance
            if (userId == DWGlobal.Instance.UserId)
            {
                prevBalance = DWGlobal.Instance.Balance;
                DWGlobal.Instance.Balance = newBalance;
                this.View.RoomView.UpdateBalance(prevBalance, newBalance);
                if (this.Model.Me != null)
                    this.Model.Me.buyIn = newBalance;
            }
        }

        /// <summary>
        /// Adds to the seat's current balance. For example, 500 plus 120 passes 620 to
        /// UpdateBalance, and a negative amount lowers it. A seat whose user does not match is
        /// ignored.
        /// </summary>
        public void AddBalance(string userId, int seatNo, double addBalance)
        {
            PokerDiceSeatModel seatModel = this.GetSeatBySeatNo(seatNo);
            if (seatModel != null && seatModel.userId == userId)
            {
                this.UpdateBalance(userId, seatNo, seatModel.balance + addBalance);
            }
        }

        public void AddLog(string logMessage)
        {
            this.View.LogView.AddGameLog(logMessage);
        }

        /// <summary>
        /// The sender's name is coloured by seat through GetColorName.
        /// </summary>
        public void AddChat(string userId, string chatMessage)
        {
            this.View.LogView.AddChatLog(string.Format(
                "{0}: {1}",
                GetColorName(userId),
                chatMessage
            ));
        }

        /// <summary>
        /// State messages use a fixed highlight colour so they stand out from the other game log
        /// lines.
        /// </summary>
        public void AddStateLog(string logMessage)
        {
            this.View.LogView.AddGameLog(string.Format("<color=#FFCE00>{0}</color>", logMessage));
        }             

        /// <summary>
        /// Asks for the room list only when a network exists and the connection type is SFS2X.
        /// </summary>
        public void GetListRoom()
        {
            if (this.Network != null && Singleton<SmartfoxConnector>.Instance.ConnectionType == SFSInterface.SFS2X)
            {
                ((PokerDiceGameNetworkSFS2X)this.Network).SendRequestListRoom();
            }
        }

        /// <summary>
        /// A player in a running game gets a stand-up notice instead of changing rooms. Otherwise
        /// the request goes to the SFS2X network with the table id.
        /// </summary>
        public void ChangeRoom(int _tableId)
        {
            if (Model.IsMePlaying)
            {
                UIManage.ShowMessageDialog("", DWLocalizationManager.GetString("STAND_UP_PLAYING_NOTIFY"), UIMessageDialogActionStyle.Ok, null);
            }else
            {
                var network = ((PokerDiceGameNetworkSFS2X)this.Network);
                network.SendChangeRoomById(_tableId);
            }
        }

        /// <summary>
        /// Resets the owner, buy-in and balance on each seat model and clears its view, skipping
        /// null entries. The pot and dealer are not touched.
        /// </summary>
        public void ClearAllSeatModels()
        {
            foreach (var seatModel in this.Model.Seats)
            {
                if (seatModel != null)
                {
                    seatModel.buyIn = 0;
                    seatModel.userId = string.Empty;
                    seatModel.balance = 0;
                    seatModel.SeatView.ClearView();
                }
            }
        }

        /// <summary>
        /// Pings at once and then every 60 seconds. The loop has no exit, so it runs until its host
        /// behaviour stops it.
        /// </summary>
        private IEnumerator IntervalPing()
        {
            while (true)
            {
                this.Network.Ping();
                yield return new WaitForSeconds(60f);
            }
        }

        /// <summary>
        /// Polls each frame while dealing, for up to about 3 seconds summed from Time.deltaTime,
        /// which is roughly 180 frames at 60 fps. The seat is looked up after the wait, so it
        /// reflects any seat change during the animation.
        /// </summary>
        private IEnumerator ShowCardsYield(int seatNo, int totalPoint, List<DiceCard.DiceCardData> cards)
        {
            float timeOut = 3f;
            while (this.IsDealing && timeOut > 0)
            {
                timeOut -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            var seatModel = GetSeatBySeatNo(seatNo);
            if (seatModel != null)
            {
                seatModel.UpdateCards(cards);
                seatModel.SeatView.ShowCards(cards);
                seatModel.SeatView.ShowTotalPoint(totalPoint);
            }
        }

        /// <summary>
        /// Waits for the delay and hides the popups in every case, but captures the screenshot only
        /// when the local user has a seat.
        /// </summary>
        private IEnumerator CaptureScreenShotCoroutine(float delay = 0f)
        {
            yield return new WaitForSeconds(delay);
            HideAllPoupsOnCapture();
            if (this.Model.Me != null)
            {
                this.View.HistoryView.CaptureScreenShot();
            }
        }

        /// <summary>
        /// Closes the jackpot panel, history, emoticons, table list, log and web view so they do
        /// not appear in the capture.
        /// </summary>
        private void HideAllPoupsOnCapture()
        {
            this.View.RoomView.panJackpotContent.gameObject.SetActive(false);
            this.View.HistoryView.OnHide();
            this.View.EmoticonView.ForceHide();
            this.View.TableListView.Hide();
            this.View.LogView.Hide();
            Singleton<DWUIWebView>.Instance.Hide();
        }

        public PokerDiceSeatModel GetSeatByUserId(string userId)
        {
            return this.Model.GetSeatByUserId(userId);
        }

        public PokerDiceSeatModel GetSeatBySeatNo(int seatNo)
        {
            return this.Model.GetSeatBySeatNo(seatNo);
        }

        public void CaptureScreenShot(float delay = 0f)
        {
            MonoBehaviour.StartCoroutine(CaptureScreenShotCoroutine(delay));
        }

        /// <summary>
        /// Maps seat numbers 0 to 7 to their colours and falls back to "#000" for other seat
        /// numbers or unseated users. For example, a user on seat 2 gives "&lt;color=#0B8DFA&gt;"
        /// followed by the user id and "&lt;/color&gt;".
        /// </summary>
        public string GetColorName(string userId)
        {
            var seatModel = GetSeatByUserId(userId);            
            string color = "#000";
            if (seatModel != null)
            {
                switch (seatModel.seatNo)
                {
                    case 0:
                        color = "#FA0B0B"; break;
                    case 1:
                        color = "#0BFA21"; break;
                    case 2:
                        color = "#0B8DFA"; break;
                    case 3:
                        color = "#FAF30B"; break;
                    case 4:
                        color = "#FA8D0B"; break;
                    case 5:
                        color = "#9051F9"; break;
                    case 6:
                        color = "#F60BFA"; break;
                    case 7:
                        color = "#6CA4B3"; break;
                }
            }
            return "<color=" + color + ">" + userId + "</color>";
        }

        /// <summary>
        /// Ignored while a request is already pending or after the connection is lost. It sets both
        /// exit flags, then loads the lobby scene directly when there is no valid SmartFox
        /// controller, and otherwise asks the server to leave.
        /// </summary>
        public void RequestExitToLobby()
        {
            if (IsRequestExitToLobby) return;
            if (IsConnectionLost) return;
            IsRequestExitToLobby = true;
            IsExitToLobbyRunning = true;

            SmartFoxController smartFoxController = (SmartFoxController)Network;
            if (smartFoxController == null || !smartFoxController.IsValid)
            {
                this.BackToScene("scene_lobby");
            }
            else
                this.Network.GoToLobby();
        }

        /// <summary>
        /// Clears both flags so a later RequestExitToLobby can run again.
        /// </summary>
        public void CancelRequestExit()
        {
            IsRequestExitToLobby = false;
            IsExitToLobbyRunning = false;
        }

        /// <summary>
        /// Loads the scene only when the scene manager singleton exists, but always clears the
        /// loading indicator flag.
        /// </summary>
        public void BackToScene(string nameScene)
        {
            if (Singleton<DWSceneManager>.Instance != null)
            {
                DWSceneManager.LoadLevel(nameScene);
            }
            UIManage.IsLoadingModelVisible = false;
        }

        /// <summary>
        /// A jackpot amount of zero or less is sent with the flag false, while any positive amount
        /// sends true.
        /// </summary>
        public void RequestBuyJackpot()
        {
            int buyAmount = this.View.RoomView.GetCurrentJackpotAmount();
            this.Network.SendBuyJackpot(buyAmount > 0, buyAmount);
        }

        /// <summary>
        /// Null or empty chat text is dropped without a network call.
        /// </summary>
        public void RequestSendChat(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                this.Network.SendChat(message);
            }
        }

        public void RequestSendEmoticon(string emo)
        {
            if (!string.IsNullOrEmpty(emo))
            {
                this.Network.SendEmoticon(emo);
            }
        }
    }
}

/*
 * Drives a 13-slot card-arranging screen. Cards start in init holders, and the player clicks them
 * into play holders. Once every play holder is filled, the arrangement is sent to the network as a
 * pre-apply, and the OK button sends the final apply. Shared state lives in three dictionaries
 * (holder to card for each area, plus card to holder), and only ResetCards, MoveCard and
 * UnlinkCards write them. currentIndex walks mappedHolder, a reordering of playHolders, and picks
 * both the highlighted slot and where the next card lands. InitTrans must run first, because it
 * fetches the UI pieces, builds mappedHolder and wires every click.
 */
namespace Valvanix.Controller.Games.Capsa.View
{
    using CodeLib;
    using CodeLib.Base.Extensions;
    using Valvanix.Controller.Games.Capsa.Logic;
    using Valvanix.Controller.Games.Capsa.Network;
    using DG.Tweening;
    using Frameworks.Casino;
    using Frameworks.MVC;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class CapsaCardView : UnityTransform
    {
        public CapsaGameView View;

        public List<Transform> playHolders;
        public List<Transform> initHolders;
        public List<STCard> cards;
        public Text txtTimer;
        public Button btnOk;
        public Button btnReset;
        public Button btnSortByRank;
        public Button btnSortBySuit;
        public Button btnAutoFill;
        public Transform highlight;
        public Transform surface;
        public Text txtStatus;

        public Controller.CapsaGameController Controller { get { return View.Controller; } }
        public CapsaGameNetworkInterface Network { get { return View.Controller.Network; } }

        /// <summary>
        /// Visiting order of play holders for the cursor: mappedHolder[k] is
        /// playHolders[indexOrder[k]], so the highlight walks holders 8 to 12, then 3 to 7, then 0
        /// to 2. It indexes playHolders up to 12, so at least 13 play holders must exist.
        /// </summary>
        private int[] indexOrder = new int[] { 8, 9, 10, 11, 12, 3, 4, 5, 6, 7, 0, 1, 2 };
        /// <summary>
        /// Position in mappedHolder where the highlight sits and where the search for the next
        /// empty play holder begins.
        /// </summary>
        private int currentIndex = 0;
        private List<Transform> mappedHolder = new List<Transform>();
        /// <summary>
        /// Each flag flips on every click of its sort button, so repeated clicks alternate between
        /// that sort's two criteria.
        /// </summary>
        private bool isSortRankAsc = false;
        private bool isSortSuitAsc = false;

        /// <summary>
        /// Kept so that a new countdown can kill the previous one.
        /// </summary>
        private Tweener timerTween = null;

        /// <summary>
        /// initMap and playMap map each holder to the card in it, or null when it is empty; only
        /// holders present as keys take part. cardMap is the reverse link and is null for a card
        /// that was unlinked and not moved since.
        /// </summary>
        private Dictionary<Transform, STCard> initMap = new Dictionary<Transform, STCard>();
        private Dictionary<Transform, STCard> playMap = new Dictionary<Transform, STCard>();
        private Dictionary<STCard, Transform> cardMap = new Dictionary<STCard, Transform>();
        /// <summary>
        /// Running move tween per card transform, so a new move of the same card can first kill the
        /// unfinished one.
        /// </summary>
        private Dictionary<Transform, Tweener> tweenMap = new Dictionary<Transform, Tweener>();

        public CapsaCardView(CapsaGameView view, Transform transform)
           : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            var container = transform.GetComponent<ViewSerializableContainer>();
            playHolders = new List<Transform>(container.GetItemsComponent<Transform>("playHolders"));
            initHolders = new List<Transform>(container.GetItemsComponent<Transform>("initHolders"));
            cards = new List<STCard>(container.GetItemsComponent<STCard>("cards"));
            highlight = container.GetItemComponent<Transform> ("highlight");
            surface = container.GetItemComponent<Transform>("surface");
            txtTimer = container.GetItemComponent<Text> ("txtTimer");
            btnSortByRank = container.GetItemComponent<Button>("btnSortByRank");
            btnSortBySuit = container.GetItemComponent<Button>("btnSortBySuit");
            btnAutoFill = container.GetItemComponent<Button>("btnAutoFill");
            btnReset = container.GetItemComponent<Button>("btnReset");
            btnOk = container.GetItemComponent<Button>("btnOk");
            txtStatus = container.GetItemComponent<Text>("txtStatus");

            for (int i = 0; i < indexOrder.Length; i++)
            {
                mappedHolder.Add(playHolders[indexOrder[i]]);
            }
            // Each listener passes its own card or holder, since the foreach variable is captured
            // per iteration.
            foreach (var card in cards)
            {
                card.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnCardClicked(card);
                });
            }
            foreach (var holder in playHolders)
            {
                holder.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnPlayHolderClicked(holder);
                });
            }
            btnOk.onClick.AddListener(OnClickOk);
            btnReset.onClick.AddListener(OnClickReset);
            btnAutoFill.onClick.AddListener(OnClickAutoFill);
            btnSortByRank.onClick.AddListener(OnClickSortByRank);
            btnSortBySuit.onClick.AddListener(OnClickSortBySuit);

            // This runs before ResetCards fills the maps. With playMap empty no holder counts as
            // empty, so the screen reads as full, but zero play cards fails the 13-card check and
            // nothing is sent.
            UpdateDisplay();
            ResetCards();
        }

        /// <summary>
        /// Does the same as ClearHand: dummy cards go back to init holders, then the view is
        /// hidden.
        /// </summary>
        public void ClearView()
        {
            ResetCards();
            this.Hide();
        }

        public void ClearHand()
        {
            ResetCards();
            this.Hide();
        }

        public static STCard.STCardData CreateData(STCard.STCardSuit suit, STCard.STCardRank rank)
        {
            var data = new STCard.STCardData();
            data.suit = suit;
            data.rank = rank;
            return data;
        }

        /// <summary>
        /// Only a non-empty list replaces card faces; null or empty just shows the view with its
        /// current cards. The status text is cleared either way.
        /// </summary>
        public void Show(List<STCard.STCardData> cardDatas = null)
        {
            if (cardDatas != null)
            {
                if (cardDatas.Count > 0)
                {
	                this.UpdateCards(cardDatas);
                }
            }

            this.gameObject.SetActive(true);
            SetStatus(string.Empty);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
            SetStatus(string.Empty);
        }

        /// <summary>
        /// Cards are paired with data by index, up to the shorter list. Each card fades in over 0.1
        /// s after a delay of i × 0.1 s, so with 13 cards the last one starts at 1.2 s and ends at
        /// 1.3 s. Its suit and rank are set only when its fade finishes, and null data keeps the
        /// old face.
        /// </summary>
        public void UpdateCards(List<STCard.STCardData> cardDatas)
        {
            for (int i = 0; i < cards.Count && i < cardDatas.Count; i++)
            {
                var card = cards[i];
                var data = cardDatas[i];

                card.gameObject.SetActive(true);
                card.GetComponent<Image>().SetOpacity(0f);
                card.transform.localScale = Vector3.one;

                DG.Tweening.Tweener tweenAlpha = 0f.Tween(1f, 0.1f, DG.Tweening.Ease.Linear, (value) =>
                {
                    card.GetComponent<Image>().SetOpacity(value);
                }, () =>
                {
                    if (data != null)
                    {
                        card.Suit = data.suit;
                        card.Rank = data.rank;
                        card.ShowOriginalCard();
                    }
                }).SetDelay(i * 0.1f);
            }
        }

        /// <summary>
        /// Counts from number down to 0 over number seconds and shows the value rounded up: with
        /// 30, the label reads 30 until 29 s remain.
        /// </summary>
        public void StartTimer(float number)
        {
            StopTimer();
            timerTween = number.Tween(0f, number, DG.Tweening.Ease.Linear, (value) => txtTimer.text = Convert.ToString(Mathf.Ceil(value)), () => StopTimer());
        }

        public void StopTimer()
        {
            DG.Tweening.Tween tween = timerTween;
            if (tween != null)
            {
                // Kill(false) stops the tween without running its completion callback.
                tween.Kill(false);
            }
        }

        /// <summary>
        /// The OK button is enabled and the highlight hidden exactly when no play holder is empty;
        /// the highlight is re-parented and centred on mappedHolder[currentIndex] either way. While
        /// the hand is full, every call sends a pre-apply of the play cards in playMap's
        /// enumeration order, including calls caused by a plain holder click.
        /// </summary>
        public void UpdateDisplay()
        {
            bool canConfirm = this.IsPlayerHoldersFull();
            btnOk.interactable = canConfirm;
            highlight.gameObject.SetActive(!canConfirm);
            highlight.SetParent(mappedHolder[currentIndex]);
            highlight.localPosition = new Vector2(0, 0);

            if (canConfirm)
            {
                var playCards = GetPlayCards();
                var playCardDatas = new List<STCard.STCardData>();
                if (playCards.Count != 13)
                    return;
                for (int i = 0; i < playCards.Count; i++)
                {
                    var tmp = new STCard.STCardData();
                    var c = playCards[i];
                    tmp.suit = c.Suit;
                    tmp.rank = c.Rank;
                    playCardDatas.Add(tmp);
                }
                Network.SendPreApplyCards(playCardDatas);
            }
        }

        /// <summary>
        /// Snaps every mapped card onto its holder at once, without tweening: centred, scale 1,
        /// alpha 1, and active according to show. Keys from both maps are holders, and empty slots
        /// are skipped.
        /// </summary>
        public void ApplyCards(bool show = true)
        {
            var combineMap = new List<KeyValuePair<Transform, STCard>>();
            combineMap.AddRange(initMap);
            combineMap.AddRange(playMap);
            for (int i = 0; i < combineMap.Count; i++)
            {
                var surface = combineMap[i].Key;
                var card = combineMap[i].Value;
                if (card)
                {
                    card.transform.SetParent(surface);
                    card.transform.localPosition = new Vector2(0, 0);
                    card.transform.localScale = new Vector2(1, 1);
                    var cardColor = card.GetComponent<Image>().color;
                    cardColor.a = 1;
                    card.GetComponent<Image>().color = cardColor;
                    card.gameObject.SetActive(show);
                }
            }
        }

        /// <summary>
        /// Hard reset. cards[i] goes to initHolders[i] up to the shorter list and shows its dummy
        /// face, and every play holder becomes an empty key. ApplyCards snaps the positions, and
        /// the cursor returns to the first mapped holder.
        /// </summary>
        public void ResetCards()
        {
            initMap.Clear();
            playMap.Clear();
            cardMap.Clear();
            for (int i = 0; i < initHolders.Count && i < cards.Count; i++)
            {
                initMap[initHolders[i]] = cards[i];
                cardMap[cards[i]] = initHolders[i];
                cards[i].ShowDummy();
            }
            for (int i = 0; i < playHolders.Count; i++)
            {
                playMap[playHolders[i]] = null;
            }
            ApplyCards();
            currentIndex = 0;
            UpdateDisplay();
        }

        /// <summary>
        /// Unlinks every card, then moves each one, animated, into the first empty init holder in
        /// turn. Afterwards all play holders are empty, so the search from the old currentIndex
        /// returns that same slot and the highlight stays put.
        /// </summary>
        public void SoftResetCards()
        {
            UnlinkCards(cards);
            foreach (var card in cards)
            {
                var emptyInitHolder = GetEmptyInitHolder();
                if (emptyInitHolder != null)
                {
                    MoveCard(card, emptyInitHolder);
                }
            }
            currentIndex = Math.Max(mappedHolder.IndexOf(GetEmptyPlayHolder()), 0);
            UpdateDisplay();
        }

        /// <summary>
        /// The maps change at once, before the animation ends: the old holder's slot is cleared,
        /// the new holder gets the card in whichever map has it as a key, and cardMap points to it.
        /// The card is parented to surface while it travels to the holder's world x and y, keeping
        /// its own z. It is parented to the holder and centred on completion. An earlier unfinished
        /// move is killed without its completion, so the card never settles in its old target.
        /// </summary>
        public void MoveCard(STCard card, Transform holder, float duration = 0.15f)
        {
            var tween = tweenMap.ContainsKey(card.transform) ? tweenMap[card.transform] : null;
            if (tween != null)
            {
                tween.Kill(false);
            }
            var oldHolder = cardMap[card];
            if (oldHolder != null && initMap.ContainsKey(oldHolder))
                initMap[oldHolder] = null;
            if (oldHolder != null && playMap.ContainsKey(oldHolder))
                playMap[oldHolder] = null;
            if (initMap.ContainsKey(holder))
                initMap[holder] = card;
            if (playMap.ContainsKey(holder))
                playMap[holder] = card;
            if (cardMap.ContainsKey(card))
                cardMap[card] = holder;
            card.transform.SetParent(surface);
            Vector3 newPos = new Vector3(holder.position.x, holder.position.y, card.transform.position.z);
            tweenMap[card.transform] = card.transform.DOMove(newPos, duration).OnComplete(() =>
            {
                card.transform.SetParent(holder);
                card.transform.localPosition = Vector3.zero;
            });
        }

        /// <summary>
        /// Unlinks all cards, then puts the card matching entry i into playHolders[i], using raw
        /// holder order rather than mappedHolder. If a suit and rank is not found, the method
        /// returns at once: earlier cards stay placed, the rest stay unlinked and the display is
        /// not refreshed.
        /// </summary>
        public void AutoFillCards(List<STCard.STCardData> cards)
        {
            UnlinkCards(this.cards);
            for (int i = 0; i < cards.Count; i++)
            {
                var card = GetCard(cards[i].suit, cards[i].rank);
                if (card == null)
                {
                    return;
                }
                MoveCard(card, playHolders[i]);
            }
            UpdateDisplay();
        }

        /// <summary>
        /// Linear scan that returns the first card with that suit and rank, or null.
        /// </summary>
        public STCard GetCard(STCard.STCardSuit suit, STCard.STCardRank rank)
        {
            for (var i = 0; i < cards.Count; i++)
            {
                if (cards[i].Suit == suit && cards[i].Rank == rank)
                {
                    return cards[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Collects the non-null cards in map enumeration order; GetPlayCards does the same for
        /// play holders.
        /// </summary>
        public List<STCard> GetInitCards()
        {
            var cardsInInitHolder = new List<STCard>();
            foreach (STCard card in initMap.Values)
            {
                if (card != null)
                    cardsInInitHolder.Add(card);
            }
            return cardsInInitHolder;
        }
        public List<STCard> GetPlayCards()
        {
            var cardsInHolder = new List<STCard>();
            foreach (STCard card in playMap.Values)
            {
                if (card != null)
                    cardsInHolder.Add(card);
            }
            return cardsInHolder;
        }

        /// <summary>
        /// Returns the first holder in initMap enumeration order that has no card, or null when all
        /// are filled.
        /// </summary>
        public Transform GetEmptyInitHolder()
        {
            foreach (var kvp in initMap)
            {
                if (kvp.Value == null)
                {
                    return kvp.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans mappedHolder circularly from currentIndex + rightOffset, clamped to the list. With
        /// 13 holders and currentIndex 11, the order is 11, 12, 0 … 10. It returns null when none
        /// is empty, which is how IsPlayerHoldersFull detects a full hand.
        /// </summary>
        public Transform GetEmptyPlayHolder(int rightOffset = 0)
        {
            var length = mappedHolder.Count;
            var offset = Math.Max(Math.Min(currentIndex + rightOffset, length - 1), 0);
            for (int i = offset; i < length + offset; i++)
            {
                if (IsPlayHolderEmpty(mappedHolder[i % length]))
                {
                    return mappedHolder[i % length];
                }
            }
            return null;
        }

        /// <summary>
        /// A card is in play when its linked holder is a playMap key; an unlinked card, whose link
        /// is null, is not.
        /// </summary>
        public bool IsInPlayHolder(STCard card)
        {
            var holder = cardMap[card];
            if (holder != null)
                return playMap.ContainsKey(holder);
            return false;
        }
        public bool IsPlayHolderEmpty(Transform holder)
        {
            // Holders that are not playMap keys never count as empty.
            return holder != null && playMap.ContainsKey(holder) && playMap[holder] == null;
        }

        public bool IsPlayerHoldersFull()
        {
            return GetEmptyPlayHolder() == null;
        }

        /// <summary>
        /// Clears each card's slot in its holder and its reverse link but leaves the card where it
        /// is on screen. The cardMap key itself remains.
        /// </summary>
        public void UnlinkCards(List<STCard> cards)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                var holder = cardMap[cards[i]];
                if (holder != null)
                {
                    if (initMap.ContainsKey(holder))
                        initMap[holder] = null;
                    if (playMap.ContainsKey(holder))
                        playMap[holder] = null;
                }
                if (cardMap.ContainsKey(cards[i]))
                    cardMap[cards[i]] = null;
            }
        }

        #region EVENT

        /// <summary>
        /// Toggles a card between areas: a card in play goes back to the first empty init holder,
        /// and any other card goes to the first empty play holder at or after the cursor. The
        /// cursor then moves to the next empty play holder from its old position, or to 0 when none
        /// is left, because IndexOf(null) is -1. Example: with the cursor at 0 and all slots empty,
        /// the card lands in mappedHolder[0] and the cursor becomes 1.
        /// </summary>
        public void OnCardClicked(STCard card)
        {
            if (IsInPlayHolder(card))
            {
                MoveCard(card, GetEmptyInitHolder());
                currentIndex = Math.Max(mappedHolder.IndexOf(GetEmptyPlayHolder()), 0);
            }
            else
            {
                MoveCard(card, GetEmptyPlayHolder());
                currentIndex = Math.Max(mappedHolder.IndexOf(GetEmptyPlayHolder()), 0);
            }
            UpdateDisplay();
        }

        public void OnPlayHolderClicked(Transform holder)
        {
            // A holder not in mappedHolder falls back to 0. The next card placed goes here if the
            // slot is empty; otherwise it goes to the next empty slot.
            currentIndex = Math.Max(0, mappedHolder.IndexOf(holder));
            UpdateDisplay();
        }

        public void OnClickOk()
        {
            var playCards = GetPlayCards();
            var playCardDatas = new List<STCard.STCardData>();
            // Sends only when exactly 13 cards sit in play holders, in the same form as the
            // pre-apply in UpdateDisplay.
            if (playCards.Count != 13)
                return;
            for (int i = 0; i < playCards.Count; i++)
            {
                var tmp = new STCard.STCardData();
                var c = playCards[i];
                tmp.suit = c.Suit;
                tmp.rank = c.Rank;
                playCardDatas.Add(tmp);
            }
            Network.SendApplyCards(playCardDatas);
        }

        public void OnClickReset()
        {
            SoftResetCards();
        }

        /// <summary>
        /// The first click sorts with criterion 1, the next with 2, and so on alternately. Only
        /// cards in init holders are reordered: they are unlinked and refilled one by one into the
        /// first empty init holder, so their on-screen order follows the sorted list. Play holders
        /// and the display are untouched.
        /// </summary>
        public void OnClickSortByRank()
        {
            isSortRankAsc = !isSortRankAsc;
            int criteria = isSortRankAsc ? 1 : 2;
            var cardsInInitHolder = CapsaGameLogic.sortCards(GetInitCards(), criteria);
            UnlinkCards(cardsInInitHolder);
            foreach (var card in cardsInInitHolder)
            {
                var emptyInitHolder = GetEmptyInitHolder();
                if (emptyInitHolder)
                {
                    MoveCard(card, emptyInitHolder);
                }
            }
        }

        /// <summary>
        /// Works like the rank sort, alternating criteria 3 and 4 with its own flag.
        /// </summary>
        public void OnClickSortBySuit()
        {
            isSortSuitAsc = !isSortSuitAsc;
            int criteria = isSortSuitAsc ? 3 : 4;
            var cardsInInitHolder = CapsaGameLogic.sortCards(GetInitCards(), criteria);
            UnlinkCards(cardsInInitHolder);
            foreach (var card in cardsInInitHolder)
            {
                var emptyInitHolder = GetEmptyInitHolder();
                if (emptyInitHolder)
                {
                    MoveCard(card, emptyInitHolder);
                }
            }
        }

        public void OnClickAutoFill()
        {
            // Only asks the network to auto-fill; no card moves here.
            Controller.Network.SendAutoFill();
        }

        public void SetStatus(string _status, bool interactableConfirm = false)
        {
            this.txtStatus.text = _status;
        }

        #endregion
    }
}

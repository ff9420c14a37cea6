/*
 * Lets the player arrange a dealt hand by moving card objects between a row of init holders and
 * the play holders, then sends the arrangement through the controller's network interface. Three
 * dictionaries hold the shared state: initMap and playMap map each holder to its card or null, and
 * cardMap maps each card back to its holder. MoveCard, UnlinkCards and ResetCards keep those maps
 * in step, and the card and holder click handlers end by recomputing currentIndex and calling
 * UpdateDisplay. InitTrans must run first, since it fetches the scene references and calls
 * ResetCards to fill the maps. Once every play slot holds a card, UpdateDisplay sends a pre-apply
 * message; the OK button and the natural-hand confirm send the final one.
 */
using UnityEngine;
using System.Collections.Generic;
using Frameworks.Casino;
using CodeLib.Base.Extensions;
using Valvanix.Controller.Games.Chinese.Logic;
using Frameworks.MVC;
using UnityEngine.UI;
using Valvanix.View;
using CodeLib;
using DG.Tweening;

namespace Valvanix.Controller.Games.Chinese.View
{
    public class ChineseCardView : UnityTransform
    {
        /// <summary>
        /// Navigation order over playHolders: mappedHolder[k] is playHolders[indexOrder[k]], so the
        /// highlight and the empty-slot search go through holders 8 to 12, then 3 to 7, then 0 to
        /// 2. It has 13 entries, so playHolders needs at least 13 elements.
        /// </summary>
        private int[] indexOrder = new int[]
        {
            8,
            9,
            10,
            11,
            12,
            3,
            4,
            5,
            6,
            7,
            0,
            1,
            2
        };

        /// <summary>
        /// Position of the highlighted slot in mappedHolder, not an index into playHolders; every
        /// assignment keeps it within 0..12.
        /// </summary>
        private int currentIndex = 0;

        /// <summary>
        /// Play holders reordered by indexOrder; built once in InitTrans.
        /// </summary>
        private List<Transform> mappedHolder = new List<Transform>();
        /// <summary>
        /// Toggle flags for the sort buttons; each click flips one flag and picks the sort type
        /// from it.
        /// </summary>
        private bool isSortRankAsc = false, isSortSuitAsc = false;

        public ChineseGameView View;
        /// <summary>
        /// Both pass-through properties read View.Controller, so View and its controller must be
        /// set before they are used.
        /// </summary>
        public Controller.ChineseGameController Controller
        {
            get
            {
                return View.Controller;
            }
        }
        public Network.ChineseGameNetworkInterface Network
        {
            get
            {
                return View.Controller.Network;
            }
        }
        public List<Transform> playHolders;
        public List<Transform> initHolders;
        public List<STCard> cards;
        public Text txtTimer;
        public Button btnOk;
        public Button btnReset;
        public Button btnSortByRank;
        public Button btnSortBySuit;
        public Button btnAutoFill;
        public Transform highlight, surface;
        public Text txtStatus;
        public Transform panNatural;
        public Text txtNaturalTitle;
        public Button btnNaturalConfirm;

        /// <summary>
        /// The running countdown tween from StartTimer; StopTimer kills it.
        /// </summary>
        Tweener timerTween = null;

        /// <summary>
        /// Holder to card for the init row; a null value marks an empty holder. Keys are set only
        /// by ResetCards, and later calls change only the values.
        /// </summary>
        Dictionary<Transform, STCard> initMap = new Dictionary<Transform, STCard>();
        /// <summary>
        /// Same holder-to-card map for the play holders; ResetCards adds every play holder as a key
        /// with a null value.
        /// </summary>
        Dictionary<Transform, STCard> playMap = new Dictionary<Transform, STCard>();
        /// <summary>
        /// Reverse map from a card to its current holder, or null while the card is unlinked.
        /// MoveCard, UnlinkCards and IsInPlayHolder read it with the indexer, so any card passed to
        /// them must already be a key.
        /// </summary>
        Dictionary<STCard, UnityEngine.Transform> cardMap = new Dictionary<STCard, UnityEngine.Transform>();
        /// <summary>
        /// Last move tween per card transform, so a new MoveCard can kill a move still in flight.
        /// </summary>
        Dictionary<Transform, Tweener> tweenMap = new Dictionary<Transform, Tweener>();

        public ChineseCardView(ChineseGameView view, Transform transform) : base(transform)
        {
            View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);

            

            // All scene references are looked up by name in the ViewSerializableContainer on the
            // same transform.
            ViewSerializableContainer viewExpo = transform.GetComponent<ViewSerializableContainer>();

            playHolders = new List<Transform>(viewExpo.GetItemsComponent<Transform>("playHolders"));
            initHolders = new List<Transform>(viewExpo.GetItemsComponent<Transform>("initHolders"));
            cards = new List<STCard>(viewExpo.GetItemsComponent<STCard>("cards"));

            highlight = viewExpo.GetItemComponent<Transform>("highlight");
            surface = viewExpo.GetItemComponent<Transform>("surface");
            txtTimer = viewExpo.GetItemComponent<Text>("txtTimer");
            btnSortByRank = viewExpo.GetItemComponent<Button>("btnSortByRank");
            btnSortBySuit = viewExpo.GetItemComponent<Button>("btnSortBySuit");
            btnAutoFill = viewExpo.GetItemComponent<Button>("btnAutoFill");
            btnReset = viewExpo.GetItemComponent<Button>("btnReset");
            btnOk = viewExpo.GetItemComponent<Button>("btnOk");

            txtStatus = viewExpo.GetItemComponent<Text>("txtStatus");

            panNatural = viewExpo.GetItemComponent<Transform>("panNatural");
            txtNaturalTitle = viewExpo.GetItemComponent<Text>("txtNaturalTitle");
            btnNaturalConfirm = viewExpo.GetItemComponent<Button>("btnNaturalConfirm");

            // Builds mappedHolder in navigation order; for example, mappedHolder[0] is
            // playHolders[8] and mappedHolder[10] is playHolders[0].
            for (int i = 0; i < indexOrder.Length; i++)
            {
                mappedHolder.Add(playHolders[indexOrder[i]]);
            }
            // C# gives every foreach iteration a fresh variable, so each lambda captures its own
            // card or holder and each button reports the right one.
            foreach(var card in cards)
            {
                card.GetComponent<Button>().onClick.AddListener(() => OnCardClicked(card));   
            }
            foreach(var holder in playHolders)
            {
                holder.GetComponent<Button>().onClick.AddListener(() => OnPlayHolderClicked(holder));
            }
           
            btnOk.onClick.AddListener(OnClickOk);
            btnReset.onClick.AddListener(OnClickReset);
            btnAutoFill.onClick.AddListener(OnClickAutoFill);
            btnSortByRank.onClick.AddListener(OnClickSortByRank);
            btnSortBySuit.onClick.AddListener(OnClickSortBySuit);

            // This first UpdateDisplay runs while the maps are still empty, so no play holder
            // counts as empty, the view is treated as full and the highlight is hidden. With zero
            // play cards nothing is sent. ResetCards then fills the maps and calls UpdateDisplay
            // again.
            UpdateDisplay();
            ResetCards();

            txtTimer.gameObject.SetActive(false);
            btnNaturalConfirm.onClick.AddListener(OnNaturalConfirmClick);

            // Reuses an EmptyBehaviour on the object if there is one, otherwise adds one, and
            // stores it in the inherited MonoBehaviour member.
            this.MonoBehaviour = this.gameObject.GetComponent<EmptyBehaviour>() ??
            this.gameObject.AddComponent<EmptyBehaviour>();
        }

        /// <summary>
        /// Returns all cards to the init row, hides the natural panel and then the view; hiding the
        /// view also stops the timer.
        /// </summary>
        public void ClearView()
        {
            ResetCards();
            HidePanNatural();
            Hide();
        }

        /// <summary>
        /// Runs the same three steps as ClearView.
        /// </summary>
        public void ClearHand()
        {
            ResetCards();
            HidePanNatural();
            Hide();
        }

        public static STCard.STCardData CreateData(STCard.STCardSuit suit, STCard.STCardRank rank)
        {
            STCard.STCardData data = new STCard.STCardData();
            data.suit = suit;
            data.rank = rank;
            return data;
        }

        /// <summary>
        /// Only a non-empty list replaces card faces; with null or an empty list the cards keep
        /// what they show. The status text is cleared either way.
        /// </summary>
        public void Show(List<STCard.STCardData> cardDatas = null)
        {
            if(cardDatas != null && cardDatas.Count > 0)
            {
                UpdateCards(cardDatas);  
            }
            gameObject.SetActive(true);
            SetStatus(string.Empty, false);
        }

        /// <summary>
        /// Deactivates the view, kills the countdown and clears the status text.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            StopTimer();
            SetStatus(string.Empty, false);
        }

        /// <summary>
        /// Pairs cards[i] with cardDatas[i] up to the shorter list; cards past that point are left
        /// as they are.
        /// </summary>
        public void UpdateCards(List<STCard.STCardData> cardDatas)
        {
            for (int i = 0; i < cards.Count && i < cardDatas.Count; ++i)
            {
                STCard card = cards[i];
                STCard.STCardData data = cardDatas[i];
                card.gameObject.SetActive(true);
                // Each card starts fully transparent and fades to opaque over 0.1 s, starting
                // i*0.1 s after the call, so the fourth card (i = 3) begins at 0.3 s. Its suit and
                // rank are applied only when its fade completes, and a null data entry leaves the
                // face unchanged.
                card.GetComponent<Image>().SetOpacity(0f);
                card.transform.localScale = Vector3.one;
                Tweener tweener = 0f.Tween(1f, 0.1f, Ease.Linear, (float value) => {
                    card.GetComponent<Image>().SetOpacity(value);
                },
                () =>
                {
                    if(data != null)
                    {
                        card.Suit = data.suit;
                        card.Rank = data.rank;
                        card.ShowOriginalCard();   
                    }
                }).SetDelay(i * 0.1f);
            }
        }

        /// <summary>
        /// Counts down from number to zero over number seconds and shows the ceiling of the
        /// remaining value; for example, 4.2 remaining shows 5.
        /// </summary>
        public void StartTimer(float number)
        {
            // Kills any earlier countdown so only one timer tween drives txtTimer.
            StopTimer();
            // Local flag so the alert sound plays once per countdown, the first time the remaining
            // value is 3 or less.
            bool _alert = false;
            _timeShow = 0;
            timerTween = number.Tween(0f, number, Ease.Linear, (float value) => {
                txtTimer.text = System.Convert.ToString(Mathf.Ceil(value));

                if(value <= 3 && !_alert)
                {
                    DWSoundLoader.PlaySound("alert");
                    _alert = true;
                }
                // Elapsed time since the countdown started; OnNaturalConfirmClick ignores clicks
                // until this reaches 2.
                _timeShow = number - value;
            },
            () => StopTimer());
        }

        /// <summary>
        /// Seconds elapsed in the current countdown, reset to 0 by StartTimer.
        /// </summary>
        float _timeShow = 0;

        public void StopTimer()
        {
            timerTween.Kill();
        }

        /// <summary>
        /// Recomputes button and highlight state from playMap. Once every mapped play holder is
        /// filled, it also sends the current arrangement as a pre-apply through Network.
        /// </summary>
        public void UpdateDisplay()
        {
            bool playerHoldersFull = IsPlayerHoldersFull();

            // OK is clickable only when no play holder is empty, and the highlight is shown only
            // while some holder is still empty.
            btnOk.interactable = playerHoldersFull;
            highlight.gameObject.SetActive(!playerHoldersFull);
            // The highlight is moved into the slot at currentIndex and centered there even when it
            // is hidden.
            highlight.SetParent(mappedHolder[currentIndex]);
            highlight.localPosition = new Vector2(0, 0);

            if(playerHoldersFull)
            {
                List<STCard> playCards = GetPlayCards();
                List<STCard.STCardData> cardsDatas = new List<STCard.STCardData>();

                // Sends only when exactly 13 cards are placed, in playMap enumeration order.
                if(playCards.Count == 13)
                {
                    for(int i = 0 ; i < playCards.Count; i++)
                    {
                        STCard.STCardData data = new STCard.STCardData();
                        STCard card = playCards[i];
                        data.suit = card.Suit;
                        data.rank = card.Rank;

                        cardsDatas.Add(data);
                    }

                    Network.SendPreApplyCards(cardsDatas);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Snaps every mapped card to its holder at once, without tweens, at full scale and
        /// opacity. Init entries are handled before play entries, empty entries are skipped, and
        /// show decides whether the cards are active.
        /// </summary>
        public void ApplyCards(bool show = true)
        {
            List<KeyValuePair<Transform, STCard>> combinedList = new List<KeyValuePair<Transform, STCard>>();
            combinedList.AddRange(initMap);
            combinedList.AddRange(playMap);

            for (int i = 0; i < combinedList.Count; ++i)
            {
                var holder = combinedList[i].Key;
                var card = combinedList[i].Value;

                if (card)
                {
                    card.transform.SetParent(holder);
                    card.transform.localPosition = new Vector2(0, 0);
                    card.transform.localScale = new Vector2(1, 1);
                    Color c = card.GetComponent<Image>().color;
                    c.a = 1;
                    card.GetComponent<Image>().color = c;
                    card.gameObject.SetActive(show);
                }
            }
        }

        /// <summary>
        /// Rebuilds all three maps from scratch: card i goes to init holder i for as many pairs as
        /// both lists allow and is shown as a dummy, and every play holder is emptied.
        /// </summary>
        public void ResetCards()
        {
            initMap.Clear();
            playMap.Clear();
            cardMap.Clear();

            for (int i = 0; i < initHolders.Count && i < cards.Count; ++i)
            {
                initMap[initHolders[i]] = cards[i];
                cardMap[cards[i]] = initHolders[i];
                cards[i].ShowDummy();
            }
            for (int i = 0; i < playHolders.Count; ++i)
            {
                playMap[playHolders[i]] = null;
            }
          

            // Cards are placed immediately, then the highlight returns to the first navigation
            // slot, which is playHolders[8].
            ApplyCards();
            currentIndex = 0;
            UpdateDisplay();
        }

        /// <summary>
        /// Unlike ResetCards, this keeps the map keys and card faces and animates each card back
        /// into the first free init holder found. A card is left unplaced only if no init holder is
        /// free.
        /// </summary>
        public void SoftResetCards()
        {
            UnlinkCards(this.cards);
            foreach (var card in this.cards)
            {
                Transform holder = GetEmptyInitHolder();
                if(holder != null)
                {
                    MoveCard(card, holder);
                }
            }
            // Moves the highlight to the first empty slot from the current one onward. When no
            // slot is empty, IndexOf(null) is -1, so the index falls back to 0.
            currentIndex = System.Math.Max(mappedHolder.IndexOf(GetEmptyPlayHolder(0)), 0);
            UpdateDisplay();
        }

        /// <summary>
        /// Relinks the card in the maps at once and animates its position afterwards, so lookups
        /// already see the new holder while the card is still moving. The holder must not be null,
        /// because it is used as a dictionary key.
        /// </summary>
        public void MoveCard(STCard card, Transform holder, float duration = 0.15f)
        {
            // Kills any move of this card still in progress so two tweens never fight over its
            // position.
            Tweener lastTween = tweenMap.ContainsKey(card.transform) ? tweenMap[card.transform] : null;
            if(lastTween != null) lastTween.Kill();
            
            // Frees the card's previous holder in whichever map contains it before recording the
            // new one; the card must already be in cardMap.
            Transform lastHolder = cardMap[card];
            if (lastHolder != null && initMap.ContainsKey(lastHolder)) initMap[lastHolder] = null;
            if (lastHolder != null && playMap.ContainsKey(lastHolder)) playMap[lastHolder] = null;
            if (initMap.ContainsKey(holder)) initMap[holder] = card;
            if (playMap.ContainsKey(holder)) playMap[holder] = card;
            if (cardMap.ContainsKey(card)) cardMap[card] = holder;

            // During the tween the card sits under surface and moves in world space to the
            // holder's x and y, keeping its own z. On completion it is parented to the holder and
            // placed at the holder's origin.
            card.transform.SetParent(surface);
            Vector3 targetPosition = new Vector3(holder.position.x, holder.position.y, card.transform.position.z);

            tweenMap[card.transform] = card.transform.DOMove(targetPosition, duration)
            .OnComplete(() =>
            {
                card.transform.SetParent(holder);
                card.transform.localPosition = Vector3.zero;
            });
        }

        /// <summary>
        /// Clears every link, then puts the card matching cards[i] into playHolders[i], in
        /// playHolders order rather than navigation order. It stops at the first suit and rank that
        /// matches no card, and in that case UpdateDisplay is not called.
        /// </summary>
        public void AutoFillCards(List<STCard.STCardData> cards)
        {
            UnlinkCards(this.cards);
            for (int i = 0; i < cards.Count; ++i)
            {
                STCard card = GetCard(cards[i].suit, cards[i].rank);
                if (card == null)
                {
                    return;
                }
                MoveCard(card, playHolders[i]);
            }
            UpdateDisplay();
        }

        /// <summary>
        /// Linear search by suit and rank; returns the first match or null.
        /// </summary>
        public STCard GetCard(STCard.STCardSuit suit, STCard.STCardRank rank)
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                if (cards[i].Suit == suit && cards[i].Rank == rank)
                {
                    return cards[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Non-null cards in initMap enumeration order; GetPlayCards does the same for playMap.
        /// </summary>
        public List<STCard> GetInitCards()
        {
            List<STCard> result = new List<STCard>();

            foreach(var card in initMap.Values)
            {
                if (card != null) result.Add(card);
            }

            return result;
        }

        public List<STCard> GetPlayCards()
        {
            List<STCard> result = new List<STCard>();

            foreach(var card in playMap.Values)
            {
                if (card != null) result.Add(card);
            }

            return result;
        }

        /// <summary>
        /// Finds a empty Init holder in the card view
        /// </summary>
        /// <returns>Returns a empty init holder if exists, null otherwise</returns>
        public Transform GetEmptyInitHolder()
        {
            foreach(var kvp in initMap)
            {
                if(kvp.Value == null)
                {
                    return kvp.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a empty Play holder in the card view
        /// </summary>
        /// <param name="rightOffset">Starts from current holder to count right</param>
        /// <returns>Returns a empty play holder closest to the right of the current holder, null otherwise</returns>
        public Transform GetEmptyPlayHolder(int rightOffset = 0)
        {
            // The start is clamped to 0..cnt-1, so currentIndex 11 with rightOffset 5 starts at
            // 12. The loop then wraps with i % cnt, so starting from 11 it checks slots 11, 12, 0,
            // 1 and on up to 10.
            int cnt = mappedHolder.Count;
            int index = System.Math.Max(System.Math.Min(currentIndex + rightOffset, cnt - 1), 0);
            for (int i = index; i < cnt + index; ++i)
            {
                if (IsPlayHolderEmpty(mappedHolder[i % cnt]))
                {
                    return mappedHolder[i % cnt];
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if that card is dealt to the Play group
        /// </summary>
        /// <param name="card">A Card</param>
        /// <returns>Returns true if the card belongs to the PlayHolder group</returns>
        public bool IsInPlayHolder(STCard card)
        {
            // A card counts as in play only when its holder is a play-holder key; an unlinked card
            // with a null holder does not.
            Transform holder = cardMap[card];

            return holder != null && playMap.ContainsKey(holder);
        }

        /// <summary>
        /// Checks if the play holder is empty
        /// </summary>
        /// <param name="holder"></param>
        /// <returns>Returns true if the play holder is in PlayHolder group and is empty</returns>
        public bool IsPlayHolderEmpty(Transform holder)
        {
            // A holder that is not a key in playMap is never empty by this test, so before
            // ResetCards no holder passes it.
            return holder != null && playMap.ContainsKey(holder) && playMap[holder] == null;
        }

        /// <summary>
        /// Full means no mapped play holder is empty; this is also true while playMap has no keys.
        /// </summary>
        public bool IsPlayerHoldersFull()
        {
            return GetEmptyPlayHolder(0) == null;
        }

        /// <summary>
        /// Sets each card's entry to null in both holder maps and in cardMap, but leaves all keys
        /// in place, so GetEmptyInitHolder and GetEmptyPlayHolder can find the freed holders.
        /// </summary>
        public void UnlinkCards(List<STCard> cards)
        {
            for (int i = 0; i < cards.Count; ++i)
            {
                Transform holder = cardMap[cards[i]];
                if (holder != null)
                {
                    if (initMap.ContainsKey(holder)) initMap[holder] = null;
                    if (playMap.ContainsKey(holder)) playMap[holder] = null;
                }
                if (cardMap.ContainsKey(cards[i])) cardMap[cards[i]] = null;
            }
        }

        /// <summary>
        /// Toggles a card between the two areas: a card in play returns to the first empty init
        /// holder, and any other card goes to the first empty play slot from the highlighted one.
        /// </summary>
        public void OnCardClicked(STCard card)
        {
            DWSoundLoader.PlaySound("fold");
            if (IsInPlayHolder(card))
            {
                MoveCard(card, GetEmptyInitHolder());
                // The highlight then moves to the next empty slot, falling back to 0 as in
                // SoftResetCards.
                currentIndex = System.Math.Max(mappedHolder.IndexOf(GetEmptyPlayHolder(0)), 0);
            }
            else
            {
                MoveCard(card, GetEmptyPlayHolder(0));
                currentIndex = System.Math.Max(mappedHolder.IndexOf(GetEmptyPlayHolder(0)), 0);
            }
            UpdateDisplay();
        }

        /// <summary>
        /// Makes this slot the target for the next card; a holder not in mappedHolder gives -1,
        /// which falls back to 0.
        /// </summary>
        public void OnPlayHolderClicked(Transform holder)
        {
            currentIndex = System.Math.Max(0, mappedHolder.IndexOf(holder));
            UpdateDisplay();
        }

        /// <summary>
        /// Submits the final arrangement with false as the second argument, but only when all 13
        /// cards are in play holders; otherwise nothing happens.
        /// </summary>
        public void OnClickOk()
        {
            List<STCard> playCards = GetPlayCards();
            List<STCard.STCardData> cardsDatas = new List<STCard.STCardData>();

            if(playCards.Count == 13)
            {
                for(int i = 0 ; i < playCards.Count; i++)
                {
                    STCard.STCardData data = new STCard.STCardData();
                    STCard card = playCards[i];
                    data.suit = card.Suit;
                    data.rank = card.Rank;

                    cardsDatas.Add(data);
                }

                Network.SendApplyCards(cardsDatas, false);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Returns all cards to the init row with animation, where ResetCards snaps them into
        /// place.
        /// </summary>
        public void OnClickReset()
        {
            SoftResetCards();
            DWSoundLoader.PlaySound("fold");
            DWSoundLoader.PlaySound("fold");
        }

        /// <summary>
        /// Alternates between sort types 1 and 2 on successive clicks, starting with 1.
        /// </summary>
        public void OnClickSortByRank()
        {
            isSortRankAsc = !isSortRankAsc;
            int type = isSortRankAsc ? 1 : 2;
            // Only cards in the init row are sorted and relinked; cards in play holders stay where
            // they are. Unlinking frees their holders, and each sorted card takes the first free
            // init holder, so the sorted cards also fill holders left empty by played cards and
            // are packed into the earliest free holders in enumeration order.
            List<STCard> cards = ChineseGameLogic.sortCards(GetInitCards(), type);
            UnlinkCards(cards);
            foreach (STCard card in cards)
            {
                Transform holder = GetEmptyInitHolder();
                if (holder)
                {
                    MoveCard(card, holder);
                }
            }
        }

        public void OnClickSortBySuit()
        {
            isSortSuitAsc = !isSortSuitAsc;
            // Same steps as the rank sort, but alternating between sort types 3 and 4.
            int type = isSortSuitAsc ? 3 : 4;
            List<STCard> cards = ChineseGameLogic.sortCards(GetInitCards(), type);
            UnlinkCards(cards);
            foreach (STCard card in cards)
            {
                Transform holder = GetEmptyInitHolder();
                if (holder)
                {
                    MoveCard(card, holder);
                }
            }
        }

        public void OnClickAutoFill()
        {
            // Only sends an auto-fill request over the network; it moves no cards itself.
            this.Controller.Network.SendAutoFill();
            DWSoundLoader.PlaySound("fold");
            DWSoundLoader.PlaySound("fold");
        }

        public void SetStatus(string _status, bool interactableConfirm = false)
        {
            // Writes the status text shown below the hand.
            txtStatus.text = _status;
        }

        public void OnNaturalConfirmClick()
        {
            // Accepts the natural-hand confirm only after at least 2 seconds of the countdown have
            // passed.
            if(_timeShow < 2) return;
            List<STCard> playCards = GetPlayCards();
            List<STCard> initCards = GetInitCards();
            List<STCard.STCardData> cardsDatas = new List<STCard.STCardData>();

            // Sends all 13 cards, play cards first and then init cards, with true as the second
            // argument, so the hand does not have to be fully placed.
            if(playCards.Count + initCards.Count == 13)
            {
                for(int i = 0 ; i < playCards.Count; i++)
                {
                    STCard.STCardData data = new STCard.STCardData();
                    STCard card = playCards[i];
                    data.suit = card.Suit;
                    data.rank = card.Rank;

                    cardsDatas.Add(data);
                }

                for(int i = 0 ; i < initCards.Count; i++)
                {
                    STCard.STCardData data = new STCard.STCardData();
                    STCard card = initCards[i];
                    data.suit = card.Suit;
                    data.rank = card.Rank;

                    cardsDatas.Add(data);
                }
                Network.SendApplyCards(cardsDatas, true);
            }
            else
            {
                return;
            }
        }

        public void ShowPanNatural(string naturalName)
        {
            // Shows the natural panel with a title that ChineseGameLogic derives from naturalName.
            txtNaturalTitle.text = ChineseGameLogic.getNaturalNameByString(naturalName);
            panNatural.gameObject.SetActive(true);
        }

        public void HidePanNatural()
        {
            panNatural.gameObject.SetActive(false);
        }
    }
}

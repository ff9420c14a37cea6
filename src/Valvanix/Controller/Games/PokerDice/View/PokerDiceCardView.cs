/*
 * Drives the dice-card panel of a poker dice table. It binds its widgets from a
 * ViewSerializableContainer, shows the current card ranks, lets the player tick toggles to pick
 * dice, and sends a reroll request through the game's network interface. Card ranks arrive through
 * UpdateCards, which also keeps the list so the reroll animation can restore the real ranks once
 * its random flicker ends. The reroll button is disabled on Show and after each request, and only
 * ActiveReroll turns it back on. The coroutine host is added in InitTrans, so InitTrans must run
 * before RerollAnim.
 */
using System.Collections;
using System.Collections.Generic;
using CodeLib;
using Valvanix.Controller.Games.PokerDice.Controller;
using Valvanix.Controller.Games.PokerDice.Network;
using Valvanix.Controller.Games.PokerDice.View;
using Valvanix.View;
using Frameworks.Casino;
using Frameworks.MVC;
using UnityEngine;
using UnityEngine.UI;

namespace Valvanix.Controller.Games.PokerDice.View
{
    public class PokerDiceCardView : UnityTransform
    {
        public PokerDiceGameView View;
        /// <summary>
        /// Both accessors reach through View on each read, so they fail until View and its
        /// Controller are set.
        /// </summary>
        public PokerDiceGameController Controller { get { return View.Controller; } }
        public PokerDiceGameNetworkInterface Network { get { return View.Controller.Network; } }

        public Transform panelContent;
        public Button btnRerollDiceCard;
        public List<DiceCard> diceCards;
        public Text txtRerollPrice;
        public Toggle[] toggles;
        /// <summary>
        /// Holds the last list passed to UpdateCards by reference; IERerollAnim replays it to put
        /// the real ranks back after the flicker.
        /// </summary>
        List<DiceCard.DiceCardData> cardDatas = new List<DiceCard.DiceCardData>();
        List<DiceCard.DiceCardData> DiceCards = new List<DiceCard.DiceCardData>();

        /// <summary>
        /// Rebuilt on every read from the toggle states. For example, with toggles 0 and 3 on it
        /// returns [0, 3], the dice indexes passed to SendRerollDiceCards.
        /// </summary>
        public int[] choseDices
        {
            get
            {
                var straightList = new List<int>();
                for(int i=0; i<toggles.Length; i++)
                {
                    if(toggles[i].isOn) straightList.Add(i);
                }
                return straightList.ToArray();
            }
        }

        public bool ActiveReroll
        {
            get
            {
                return btnRerollDiceCard.interactable;
            }
            set
            {
                btnRerollDiceCard.interactable = value;
            }
        }

        Coroutine crtRerollAnim = null;

        public PokerDiceCardView(PokerDiceGameView view, Transform transform) : base(transform)
        {
            this.View = view;
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();
            panelContent = container.GetItemComponent<Transform>("panelContent");
            btnRerollDiceCard = container.GetItemComponent<Button>("btnRerollDiceCard");
            txtRerollPrice = container.GetItemComponent<Text>("txtRerollPrice");
            diceCards = new List<DiceCard>(container.GetItemsComponent<DiceCard>("diceCards"));
            toggles = container.GetItemsComponent<Toggle>("toggles");

            btnRerollDiceCard.onClick.AddListener(OnRerollDiceCardsClicked);

            // Reuses an existing EmptyBehaviour or adds one; here it serves only to start and stop
            // the reroll coroutine.
            MonoBehaviour = gameObject.GetComponent<EmptyBehaviour>() ?? gameObject.AddComponent<EmptyBehaviour>();
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
            ActiveReroll = false;
            RefreshChose();
        }

        public void Hide()
        {
            ClearHand();
        }

        public void ClearHand()
        {
            this.gameObject.SetActive(false);
        }

        public void ClearView()
        {
            this.gameObject.SetActive(false);
        }

        public void SetRerollPrice(int price)
        {
            // The price goes through DWUtils.Convert2UnitMoney with K, M and B format patterns and
            // is shown after the word Re-roll.
            txtRerollPrice.text = string.Format("{0} {1}", "Re-roll", DWUtils.Convert2UnitMoney(price, "{0:0.00}K", "{0:0.00}M", "{0:0.00}B"));
        }

        public void UpdateCards(List<DiceCard.DiceCardData> _cardDatas)
        {
            cardDatas = _cardDatas;

            // Only as many cards as both lists share are changed; extra cards or extra data are
            // left as they are.
            for (int i = 0; i < diceCards.Count && i < _cardDatas.Count; i++)
            {
                diceCards[i].ChangeCard(_cardDatas[i].rank);
            }
        }

        public void RefreshChose()
        {
            foreach (var item in toggles) item.isOn = false;
        }

        public void RerollAnim(int[] indexs)
        {
            // A running flicker is stopped first, so two coroutines never write to the same cards.
            if (crtRerollAnim != null) MonoBehaviour.StopCoroutine(crtRerollAnim);
            crtRerollAnim = MonoBehaviour.StartCoroutine(IERerollAnim(indexs));

            UpdateCards(cardDatas);
        }

        public void StopRerollAnim()
        {
            if (crtRerollAnim != null) MonoBehaviour.StopCoroutine(crtRerollAnim);
        }

        IEnumerator IERerollAnim(int[] indexs)
        {
            var time = 10f;
            if (indexs.Length == 0) yield break;
            // Runs twenty passes of 0.5 seconds, so the chosen dice show random ranks for about
            // ten seconds. Integer Random.Range(1, 6) yields 1 to 5.
            while(time > 0f)
            {
                for (int i = 0; i < indexs.Length; i++)
                {
                    diceCards[indexs[i]].ChangeCard(PokerDiceGameNetworkSFS2X.ConvertCardRank(Random.Range(1, 6)));
                }
                yield return new WaitForSeconds(0.5f);
                time -= 0.5f;
            }
            UpdateCards(cardDatas);
        }

        void OnRerollDiceCardsClicked()
        {

            // Nothing is sent when no toggle is on, and the button stays enabled in that case.
            if (choseDices.Length == 0) return;
            Network.SendRerollDiceCards(choseDices, true);
            ActiveReroll = false;
        }
    }
}

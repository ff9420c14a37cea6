/*
 * Keeps a row of pooled card objects under one parent transform and counts how many of them are in
 * use. A reset despawns every child and sets the count to zero. Adding a card either reuses the
 * child at the current count or spawns a new one beside the last child, then sets its suit and
 * rank and flips it face up. The split calls return the last active card and tween it to another
 * parent. All calls share the active count, which decides which child gets reused or split.
 */
using DG.Tweening;
using Valvanix;
using Frameworks.MVC;
using PathologicalGames;
using System;
using UnityEngine;
using Frameworks.Casino;
using System.Linq;


namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzHoleCardView : UnityTransform
    {
        [SerializeField]
        Transform m_holeCard;

        public Transform HoleCard { get { return m_holeCard; } }

        [Header("Pool manager")]

        [SerializeField]
        Transform m_cardPrefab;
        [SerializeField]
        string m_poolName;


        /// <summary>
        /// Looks the pool up by name in PoolManager on every access, so m_poolName must name a pool
        /// that is already registered.
        /// </summary>
        private SpawnPool pool { get { return PoolManager.Pools[m_poolName]; } }

        [Header("Properties")]

        int m_cardActiveCount;

        /// <summary>
        /// The setter takes any value, and that value changes which child the next add reuses and
        /// which card the split returns.
        /// </summary>
        public int CardActiveCount
        {
            get
            {
                return m_cardActiveCount;
            }

            set
            {
                m_cardActiveCount = value;
            }
        }

        [ContextMenu("Test")]
        public void Test()
        {
            // Editor-only test from the context menu. Integer Random.Range leaves out its maximum,
            // so the rank cast is a value from 1 to 11.
            var data = new STCard.STCardData()
            {
                suit = STCard.STCardSuit.DIAMONDS,
                rank = (STCard.STCardRank)UnityEngine.Random.Range(1, 12)
            };
            AddCardToHoleCard(data);
        }

        public void Start()
        {
            _ResetHoleCard(m_holeCard, ref m_cardActiveCount);
        }

        public void ResetHoleCard()
        {
            _ResetHoleCard(m_holeCard, ref m_cardActiveCount);
        }


        public void AddCardToHoleCard(STCard.STCardData _cardData)
        {
            _AddCardToHoleCard(m_cardPrefab, m_holeCard, _cardData, ref m_cardActiveCount);
        }

        public Transform GetSplitHoleCard()
        {
            return _GetSplitHoleCard(m_holeCard, ref m_cardActiveCount);
        }

        /// <summary>
        /// Reparenting with SetParent keeps the card's world position, so the tween then slides it
        /// from where it was to the destination over 0.6 seconds.
        /// </summary>
        public void MoveSplitHoleCard(Transform _splitCard, Transform _desPos)
        {
            if (_splitCard == null)
            {
                DW.Warn("Split Card is missing");
                return;
            }
            //要把 splitCardTransform 的父物件改成 holeCardView_splitColumn
            //1.比較好直接修改位置
            _splitCard.SetParent(_desPos);
            //2.比較好配牌
            _splitCard.DOMove(_desPos.position, 0.6f);
        }

        Transform _GetSplitHoleCard
            (Transform _holeCardPos, ref int _cardActiveCount)
        {
            if (_holeCardPos == null)
            {
                DW.Warn("HoleCard is missing");
                return null;
            }

            // A split needs at least two active cards and at least two child objects.
            if (_cardActiveCount < 2)
            {
                DW.Warn("Card is not enough");
                return null;
            }

            int childCount = _holeCardPos.childCount;

            if (childCount < 2)
            {
                DW.Warn("Card Object is not enough");
                return null;
            }

            // The last active card is the one split off. With a count of 3 it is child index 2.
            // The count itself stays the same.
            Transform splitCardTransform = _holeCardPos.GetChild(_cardActiveCount - 1);

            return splitCardTransform;
        }

        void _ResetHoleCard(Transform _holeCardPos, ref int _cardActiveCount)
        {

            if (_holeCardPos == null)
            {
                DW.Warn("HoleCard is missing");
                return;
            }

            int childCount = _holeCardPos.childCount;

            if (childCount > 0)
            {
                // Loops over a copied list of the children, so changes that despawning makes to
                // the hierarchy do not disturb the loop, and the isDespawned check keeps a child
                // from being despawned twice.
                foreach (Transform child in _holeCardPos.Cast<Transform>().ToList())
                {
                    if (!pool.isDespawned(child))
                        pool.Despawn(child);
                }
            }
            _cardActiveCount = 0;
        }

        void _AddCardToHoleCard(Transform _prefab, Transform _holeCardPos,
            STCard.STCardData _cardData, ref int _cardActiveCount)
        {
            if (_prefab == null)
            {
                DW.Warn("Prefab is missing");
                return;
            }

            if (_holeCardPos == null)
            {
                DW.Warn("HoleCard is missing");
                return;
            }

            if (_cardData == null)
            {
                DW.Warn("Card data is missing");
                return;
            }

            // Hands the count over by ref, so getting the card already moves the count forward.
            Transform cardTransform = _GetCardFromHoleCard(_holeCardPos, _prefab, ref _cardActiveCount);

            STCard stcard = cardTransform.GetComponent<STCard>();

            if (stcard == null)
            {
                DW.Warn("STCard not found");
                return;
            }

            // The card is made non-dummy and flipped only after its face is set.
            stcard.ChangeCard(_cardData.suit, _cardData.rank);
            stcard.IsDummy = false;
            stcard.Flip();

            stcard.gameObject.SetActive(true);
        }

        Transform _GetCardFromHoleCard
            (Transform _holeCardPos, Transform _prefab, ref int _cardActiveCount)
        {
            if (_holeCardPos == null)
            {
                DW.Warn("HoleCard is missing");
                return null;
            }

            int childCount = _holeCardPos.childCount;

            Transform cardTransform = null;

            // A new card is spawned when there are no children or every child is in use. For
            // example, 3 children with a count of 3 spawns a fourth. With 3 children and a count
            // of 1, child 1 is reused instead.
            if (childCount <= 0 || (childCount > 0 && childCount <= _cardActiveCount))
            {
                cardTransform = pool.Spawn(_prefab);
                cardTransform.SetParent(_holeCardPos);

                // Pooled objects can come back with any rotation or scale, so both are reset under
                // the new parent.
                cardTransform.localRotation = Quaternion.identity;
                cardTransform.localScale = Vector3.one;

                if (childCount <= 0)
                {
                    //重設定位置
                    cardTransform.localPosition = Vector3.zero;
                }
                else
                {
                    // The new card sits half a card width to the right of the last child, so the
                    // cards overlap. If the last child is at x 100 and is 80 wide, the new card
                    // goes to x 140 with the same y and z 0.
                    var lastChild = _holeCardPos.GetChild(childCount - 1);
                    Vector3 pos = lastChild.localPosition;
                    float offet = lastChild.GetComponent<RectTransform>().rect.width;
                    Vector3 v3 = new Vector3(pos.x + offet * 0.5f, pos.y, 0);
                    cardTransform.localPosition = v3;
                }
                _cardActiveCount++;
            }
            else
            {
                // Reuses the first unused child and uses the post-increment to count it as active.
                cardTransform = _holeCardPos.GetChild(_cardActiveCount++);
            }

            return cardTransform;
        }
    }
}

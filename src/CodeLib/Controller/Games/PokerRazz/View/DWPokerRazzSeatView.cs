/*
 * Wraps a seat's transform and keeps the seat index given at construction, exposed read-only
 * through Index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace CodeLib.Controller.Games.PokerRazz.View
{
    public class DWPokerRazzSeatView : UnityTransform
    {
        private int m_seatIndex;

        public DWPokerRazzSeatView(Transform _transform, int _seatId) : base(_transform)
        {
            this.m_seatIndex = _seatId;
        }

        public int Index
        {
            get { return m_seatIndex; }
        }
    }
}

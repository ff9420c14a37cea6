// Own view: a Ceme Keliling player at the table: name, balance, two domino cards, win and points, chat bubble (after DWCemePlayerView).
using CodeLib.Controller.Games.CK.Model;
using Valvanix;
using Valvanix.View;
using Frameworks.Casino;
using Frameworks.MVC;
using PathologicalGames;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace CodeLib.Controller.Games.CK.View
{
	public class DWCKPlayerView : UnityTransform
	{
		public int SeatNo { get; private set; }

		public Text LbUserId { get; private set; }

		public Text LbBalance { get; private set; }

		public List<Image> Cards { get; private set; }

		public GameObject ObjWin { get; private set; }

		public Text LbWinAmount { get; private set; }

		public GameObject ObjTotalPoint { get; private set; }

		public Text LbTotalPoint { get; private set; }

		public Image Chatbubble { get; private set; }

		public Text ChatText { get; set; }

		public Texture DefaultAvatar { get; set; }

		public RawImage Avatar { get; set; }

		public DWCKPlayerView (Transform transform, int seatNo) : base (transform)
		{
			SeatNo = seatNo;
		}

		public override void InitTrans (Transform _transform)
		{
			base.InitTrans (_transform);

			Transform transformUname = _transform.Find ("lbUserId");
			if (transformUname) {
				LbUserId = transformUname.GetComponent<Text> ();
			}

			Transform transformBalance = _transform.Find ("lbBalance");
			if (transformBalance) {
				LbBalance = transformBalance.GetComponent<Text> ();
			}

			Cards = new List<Image> ();
			Cards.Add (_transform.Find ("Card1").GetComponent<Image> ());
			Cards.Add (_transform.Find ("Card2").GetComponent<Image> ());

			ObjWin = _transform.Find ("winner").gameObject;
			LbWinAmount = _transform.Find ("winner/ChipsWin/lbCemeWin").GetComponent<Text> ();

			ObjTotalPoint = _transform.Find ("totalPoint").gameObject;
			LbTotalPoint = _transform.Find ("totalPoint/lbResult").GetComponent<Text> ();

			Chatbubble = _transform.Find ("bubbleChat").GetComponent<Image> ();
			ChatText = _transform.Find ("bubbleChat/lbMessage").GetComponent<Text> ();

			DefaultAvatar = _transform.Find ("bgAvatar/avatar").GetComponent<RawImage> ().texture;
			Avatar = _transform.Find ("bgAvatar/avatar").GetComponent<RawImage> ();
		}

		public override void Start ()
		{
			base.Start ();
			ShowAllDummyCard (false);
			ShowObjWinner (false, 0);
			ShowTotalPoint (false, 0);
		}

		public void UpdateUserId (string userId)
		{
			if (LbUserId) {
				LbUserId.text = userId;
			}
		}

		public void UpdateBalance (double balance)
		{
			if (LbBalance) {
				double val = 0;
				if (!double.TryParse (LbBalance.text, NumberStyles.Any, CultureInfo.CurrentCulture.NumberFormat, out val)) {
					LbBalance.text = "0";
				}
				DWUtilsExtension.Tween (val, balance, 0.3f, Ease.Linear, (double value) =>
				{
					LbBalance.text = DWUtils.ConvertToCurrencyWithoutFloating (value);
				}, () =>
				{
				});
			}
		}

		public bool isShowBalance {
			set {
				if (LbBalance) {
					LbBalance.gameObject.SetActive (value); 
				}
			}
		}

		public void ShowPlayerInfo (bool isShow)
		{
			gameObject.SetActive (isShow);
		}

		public void Stand ()
		{
			if (LbUserId) {
				LbUserId.text = "";
			}
			if (LbBalance) {
				LbBalance.text = "0";
			}
			ShowObjWinner (false, 0);
			ShowAllDummyCard (false);
			ShowTotalPoint (false, 0);
		}

		public void CLear ()
		{
			ShowObjWinner (false, 0);
			ShowAllDummyCard (false);
			ShowTotalPoint (false, 0);
		}

		public void ShowObjWinner (bool isShow, double winAmount)
		{
			LbWinAmount.text = DWUtils.ConvertToCurrencyWithoutFloating (winAmount);
			ObjWin.SetActive (isShow);
		}

		public void ShowTotalPoint (bool isShow, int totalPoint)
		{
			ObjTotalPoint.SetActive (isShow);
			LbTotalPoint.text = DWUtils.ConvertToCurrencyWithoutFloating (totalPoint);
		}

		public void ShowMessage (string msg)
		{
			if (ChatText)
				ChatText.text = msg;
			
			if (Chatbubble) {
				Chatbubble.DOKill ();
				Color transparentColor = new Color (1f, 1f, 1f, 0f);
				Color maxColor = new Color (1f, 1f, 1f, 0.8f);
				Color textColor = ChatText.color;
				Chatbubble.color = transparentColor;
				Chatbubble.gameObject.SetActive (true);
				Chatbubble.DOColor (maxColor, 0.15f).SetDelay (00).SetEase (Ease.Linear).Play ();
				Chatbubble.DOColor (transparentColor, 1f).SetDelay (5f).SetEase (Ease.Linear).OnPlay (() =>
				{
					textColor.a = Chatbubble.color.a;
					ChatText.color = textColor;
				}).OnComplete (() =>
				{
					ChatText.text = string.Empty;
					Chatbubble.gameObject.SetActive (false);
				}).Play ();
			}
		}

		public void ShowAllDummyCard (bool isShow)
		{
			foreach (Image card in Cards) {
				card.GetComponent<DominoCard> ().IsDummy = true;
				card.gameObject.SetActive (isShow);
			}
		}
	}
}

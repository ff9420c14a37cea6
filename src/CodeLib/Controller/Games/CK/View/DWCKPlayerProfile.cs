// Own view: the Ceme Keliling profile panel of the selected player, with stand-up and exit for me (after DWCemePlayerProfile).
using CodeLib.Controller.Games.CK.Model;
using Valvanix;
using Valvanix.View;
using Frameworks.Casino;
using Frameworks.MVC;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace CodeLib.Controller.Games.CK.View
{
	public class DWCKPlayerProfile : UnityTransform
	{
		public Text LbUserId { get; private set; }

		public Text LbBalance { get; private set; }

		public RawImage Avatar { get; private set; }

		public Texture DefaultAvatar { get; private set; }

		public GameObject BtnStandUp { get; private set; }

		public GameObject BtnExit { get; private set; }

		public DWCKPlayerProfile (Transform transform) : base (transform)
		{
		}

		public override void InitTrans (Transform _transform)
		{
			base.InitTrans (_transform);

			LbUserId = _transform.Find ("TitleId/lbUsername").GetComponent<Text> ();
			LbBalance = _transform.Find ("TitleChips/lbChips").GetComponent<Text> ();
			BtnStandUp = _transform.Find ("btnStandUp").gameObject;
			BtnExit = _transform.Find ("btnExitToLobby").gameObject;

			DefaultAvatar = _transform.Find ("bgAvatar/avatar").GetComponent<RawImage> ().texture;
			Avatar = _transform.Find ("bgAvatar/avatar").GetComponent<RawImage> ();
		}

		public void UpdatePlayerProfile (string userId, double balance, bool isMe)
		{
			LbUserId.text = userId;
			LbBalance.text = DWUtils.ConvertToCurrencyWithoutFloating (balance);

			if (!isMe) {
				BtnStandUp.SetActive (false);
				BtnExit.SetActive (false);
			} else {
				BtnStandUp.SetActive (true);
				BtnExit.SetActive (true);
			}
		}

		public void ClearPlayerProfile ()
		{
			LbUserId.text = string.Empty;
			LbBalance.text = string.Empty;
		}
	}
}

// Own view: a Ceme Keliling seat's sit button (after its DW Ceme twin, DWCemeSeatView).
using UnityEngine;
using UnityEngine.UI;
using Valvanix.View;

namespace CodeLib.Controller.Games.CK.View
{
	public class DWCKSeatView : UnityTransform
	{
		public int SeatNo { get; private set; }

		public DWCKSeatView (Transform transform, int seatNo) : base (transform)
		{
			SeatNo = seatNo;
		}

		public override void InitTrans (Transform _transform)
		{		
		}

		public void ShowSeatButton (bool isShow)
		{
			gameObject.SetActive (isShow);
		}
	}
}

/*
 * Handles the side-bet panel attached to one seat. It shows the challenger id and amount and
 * switches between four button states: ask (challenge button only), answer (accept and reject),
 * pending, and answered. It can also show a coloured result. The buttons send ask and answer
 * messages through the game network, always targeting the id currently shown in txtChallengerId,
 * so UpdateChallenger must fill it first. isSuccess becomes true only through ShowAnswer.
 */
using CodeLib;
using UnityEngine;
using UnityEngine.UI;
using Frameworks.MVC;
using Valvanix.Controller.Games.Capsa.Network;
using Valvanix.Manager;

namespace Valvanix.Controller.Games.Capsa.View
{
    public class CapsaSideBetView : UnityTransform
    {

        public CapsaSeatView SeatView;
        public CapsaGameView View { get { return SeatView.View; } }
        /// <summary>
        /// Reached through the seat view, its game view and the controller on every access.
        /// </summary>
        public CapsaGameNetworkInterface Network { get { return View.Controller.Network; } }


        public Text txtResult;
        public Text txtStatus;
        public Text txtChallengerId;
        public Text txtSideBetAmount;
        public Button btnAccept;
        public Button btnReject;
        public Button btnChallenge;
        public Image imgResult;
        /// <summary>
        /// Marks that an answer, accept or reject, has been shown. Every other state change resets
        /// it to false.
        /// </summary>
        public bool isSuccess = false;
        public CapsaSideBetView(CapsaSeatView seatView, Transform transform) : base(transform)
        {
            this.SeatView = seatView;
        }
        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var viewSerializableContainer = transform.GetComponent<ViewSerializableContainer>();
            txtResult = viewSerializableContainer.GetItemComponent<Text>("txtResult");
            txtStatus = viewSerializableContainer.GetItemComponent<Text>("txtStatus");
            txtChallengerId = viewSerializableContainer.GetItemComponent<Text>("txtChallengerId");
            txtSideBetAmount = viewSerializableContainer.GetItemComponent<Text>("txtSideBetAmount");
            btnAccept = viewSerializableContainer.GetItemComponent<Button>("btnAccept");
            btnReject = viewSerializableContainer.GetItemComponent<Button>("btnReject");
            btnChallenge = viewSerializableContainer.GetItemComponent<Button>("btnChallenge");
            imgResult = viewSerializableContainer.GetItemComponent<Image>("imgResult");
            btnAccept.onClick.AddListener(() => OnAcceptClicked());
            btnReject.onClick.AddListener(() => OnRejectClicked());
            btnChallenge.onClick.AddListener(() => OnChallengeClicked());


        }

        /// <summary>
        /// A full reset. Challenger id, amount and status are wiped, and the buttons go back to the
        /// ask state.
        /// </summary>
        public void ClearView()
        {
            Hide();
            this.txtStatus.text = "";
            this.txtChallengerId.text = "";
            this.txtSideBetAmount.text = "";
            imgResult.gameObject.SetActive(false);
            isSuccess = false;
            ShowAskView();
        }

        /// <summary>
        /// Unlike ClearView, this keeps the challenger id and amount text. It only hides the panel
        /// and result and returns the buttons to the ask state.
        /// </summary>
        public void ClearHand()
        {
            Hide();
            gameObject.SetActive(false);
            imgResult.gameObject.SetActive(false);
            isSuccess = false;
            ShowAskView();
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Changes only the text. The button state is left as it is.
        /// </summary>
        public void UpdateChallenger(string challengerId, double sideBetAmount)
        {
            txtChallengerId.text = challengerId;
            txtSideBetAmount.text = DWUtils.ConvertToCurrencyWithoutFloating(sideBetAmount);
        }

        /// <summary>
        /// Returns to the ask state with an empty id. A challenge press is then ignored until a new
        /// challenger is set.
        /// </summary>
        public void RemoveChallenger()
        {
            txtSideBetAmount.text = "";
            txtChallengerId.text = "";
            ShowAskView();
        }

        public void ShowAnswerView()
        {
            isSuccess = false;
            btnAccept.gameObject.SetActive(true);
            btnReject.gameObject.SetActive(true);
            btnChallenge.gameObject.SetActive(false);
            this.txtStatus.text = "";
        }

        /// <summary>
        /// Hides all three buttons, so the player cannot act until another state call.
        /// </summary>
        public void ShowPending()
        {
            btnAccept.gameObject.SetActive(false);
            btnReject.gameObject.SetActive(false);
            btnChallenge.gameObject.SetActive(false);
            this.txtStatus.text = DWLocalizationManager.GetString("PENDING");
        }

        public void ShowAskView()
        {
            isSuccess = false;
            btnAccept.gameObject.SetActive(false);
            btnReject.gameObject.SetActive(false);
            btnChallenge.gameObject.SetActive(true);
            this.txtStatus.text = "";

        }

        /// <summary>
        /// Both accepted and rejected answers set isSuccess to true.
        /// </summary>
        public void ShowAnswer(bool accept)
        {
            btnAccept.gameObject.SetActive(false);
            btnReject.gameObject.SetActive(false);
            btnChallenge.gameObject.SetActive(false);
            this.txtStatus.text = DWLocalizationManager.GetString(accept ? "ACCEPTED" : "REJECTED");
            isSuccess = true;

        }

        /// <summary>
        /// A positive amount is shown green with "+". A negative one is shown red with "-" and the
        /// absolute value, and zero is shown grey with "+". The fee is appended only on a positive
        /// result with a fee above zero, and is printed as the raw number, not as formatted
        /// currency. For example, -200 gives "-" followed by the formatted 200 on red.
        /// </summary>
        public void ShowWinLose(double amount , double feeAmount)
        {
            btnAccept.gameObject.SetActive(false);
            btnReject.gameObject.SetActive(false);
            btnChallenge.gameObject.SetActive(false);
            imgResult.gameObject.SetActive(true);
            this.txtStatus.text = "";
            string feeText = $"<color=#FBFD43FF>({feeAmount})</color>";
            if (amount > 0)
            {
                this.imgResult.color = Color.green;
                txtResult.text = "+" + DWUtils.ConvertToCurrencyWithoutFloating(System.Math.Abs(amount));
                if (feeAmount > 0) txtResult.text = txtResult.text + feeText;
            }
            else if (amount < 0)
            {
                this.imgResult.color = Color.red;
                txtResult.text = "-" + DWUtils.ConvertToCurrencyWithoutFloating(System.Math.Abs(amount));
            }
            else
            {
                this.imgResult.color = Color.gray;
                txtResult.text = "+" + DWUtils.ConvertToCurrencyWithoutFloating(System.Math.Abs(amount));
            }
        }

        public void HideWinLose()
        {
            imgResult.gameObject.SetActive(false);
        }

        public void OnAcceptClicked()
        {
            // The target is read from the displayed challenger id, so it is whatever
            // UpdateChallenger last wrote.
            Network.SendAnswerSideBet(txtChallengerId.text, true);
        }

        public void OnRejectClicked()
        {
            Network.SendAnswerSideBet(txtChallengerId.text, false);
        }

        public void OnChallengeClicked()
        {
            // No request is sent while the id text is null or empty.
            if (!string.IsNullOrEmpty(txtChallengerId.text))
            {
                Network.SendAskSideBet(txtChallengerId.text);
            }
        }
    }
}

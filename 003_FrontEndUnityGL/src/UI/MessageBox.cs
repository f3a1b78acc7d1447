/*
 * Drives one reusable dialog whose three buttons (confirm, decline, cancel) are rearranged per
 * dialog type. A button is shown in the layout by reparenting it under GridParent, and parked
 * under MainParent otherwise; UIGrid.Reposition then arranges whatever children the grid has. Each
 * Display method activates the object, picks the content with or without an icon, and sets the
 * texts. Each also stores callbacks in fields that the click handlers invoke. HideDialog parks all
 * buttons and deactivates the object but does not reset the callbacks, so a field keeps its last
 * value until a later Display method overwrites it.
 */
using System;
using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    public class MessageBox : MonoBehaviour
    {
        /// <summary>
        /// Overwritten only by Display methods; HideDialog never resets them.
        /// </summary>
        private Action _cancelCallbackAction;
        private Action _declineCallbackAction;
        private Action _okayCallbackAction;

        public GameObject ContentWithIcon;
        public GameObject ContentWithoutIcon;
        public GameObject GridParent;
        public GameObject MainParent;
        public GameObject MessageboxCancel;
        public GameObject MessageboxConfirm;
        public GameObject MessageboxDecline;
        public GameObject MessageboxTitle;

        /// <summary>
        /// Shows confirm and cancel only; the decline callback is not touched, so one stored by an
        /// earlier dialog stays in the field.
        /// </summary>
        public void DisplayConfirmationDialog(string title, string content, Action confirmButtonCallbackAction,
            Action cancelButtonCallbackAction, string confirmButtonText, string cancelButtonText)
        {
            gameObject.SetActive(true);

            ContentWithIcon.SetActive(true);
            ContentWithoutIcon.SetActive(false);

            // Decline is moved out of the grid before Reposition so the grid lays out only the two
            // buttons in use.
            MessageboxDecline.transform.parent = MainParent.transform;
            MessageboxConfirm.transform.parent = GridParent.transform;
            MessageboxCancel.transform.parent = GridParent.transform;
            // Reposition must follow the reparenting, or the grid keeps the layout of its previous
            // set of children.
            GridParent.GetComponent<UIGrid>().Reposition();

            MessageboxTitle.GetComponent<UILabel>().text = title;
            ContentWithIcon.GetComponentInChildren<UILabel>().text = content;
            MessageboxConfirm.GetComponentInChildren<UILabel>().text = confirmButtonText;
            MessageboxCancel.GetComponentInChildren<UILabel>().text = cancelButtonText;

            _okayCallbackAction = confirmButtonCallbackAction;
            _cancelCallbackAction = cancelButtonCallbackAction;
        }

        /// <summary>
        /// All three buttons go into the grid, and all three callbacks are replaced.
        /// </summary>
        public void DisplayYesNoCancelDialog(string title, string content, Action yesButtonCallbackAction,
            Action noButtonCallbackAction, Action cancelButtonCallbackAction, string yesButtonText, string noButtonText,
            string cancelButtonText)
        {
            gameObject.SetActive(true);

            ContentWithIcon.SetActive(true);
            ContentWithoutIcon.SetActive(false);

            MessageboxConfirm.transform.parent = GridParent.transform;
            MessageboxDecline.transform.parent = GridParent.transform;
            MessageboxCancel.transform.parent = GridParent.transform;
            GridParent.GetComponent<UIGrid>().Reposition();

            MessageboxTitle.GetComponent<UILabel>().text = title;
            ContentWithIcon.GetComponentInChildren<UILabel>().text = content;
            MessageboxConfirm.GetComponentInChildren<UILabel>().text = yesButtonText;
            MessageboxDecline.GetComponentInChildren<UILabel>().text = noButtonText;
            MessageboxCancel.GetComponentInChildren<UILabel>().text = cancelButtonText;

            _okayCallbackAction = yesButtonCallbackAction;
            _cancelCallbackAction = cancelButtonCallbackAction;
            _declineCallbackAction = noButtonCallbackAction;
        }

        /// <summary>
        /// Only Decline goes in the grid and acts as the close button. The confirm callback from
        /// earlier dialogs is not cleared; the cancel callback is.
        /// </summary>
        public void DisplayMessage(string title, string content, Action closeButtonCallbackAction,
            string closeButtonText)
        {
            gameObject.SetActive(true);

            ContentWithIcon.SetActive(false);
            ContentWithoutIcon.SetActive(true);

            MessageboxDecline.transform.parent = GridParent.transform;
            MessageboxConfirm.transform.parent = MainParent.transform;
            MessageboxCancel.transform.parent = MainParent.transform;
            GridParent.GetComponent<UIGrid>().Reposition();

            MessageboxTitle.GetComponent<UILabel>().text = title;
            ContentWithoutIcon.GetComponentInChildren<UILabel>().text = content;
            MessageboxDecline.GetComponentInChildren<UILabel>().text = closeButtonText;

            _declineCallbackAction = closeButtonCallbackAction;
            _cancelCallbackAction = null;
        }

        /// <summary>
        /// Parking the buttons first leaves the grid empty while the dialog is hidden.
        /// </summary>
        public void HideDialog()
        {
            RestoreButtonStates();
            gameObject.SetActive(false);
        }


        /// <summary>
        /// Invokes without a null check, so the current dialog must have stored a cancel callback;
        /// DisplayMessage sets it to null.
        /// </summary>
        public void OnCancelButtonClick()
        {
            _cancelCallbackAction();
        }

        public void OnDeclineButtonClick()
        {
            // Also unchecked; the field stays null until DisplayYesNoCancelDialog or
            // DisplayMessage stores a callback.
            _declineCallbackAction();
        }

        public void OnConfirmButtonClick()
        {
            // Unchecked; it is set by DisplayConfirmationDialog and DisplayYesNoCancelDialog.
            _okayCallbackAction();
        }

        /// <summary>
        /// Cancel is tried before decline. DisplayMessage clears the cancel callback, so its close
        /// callback is the one used.
        /// </summary>
        public void OnCloseButtonClick()
        {
            // After a yes/no/cancel dialog, closing runs the cancel callback, not the "no" one; if
            // neither field is set, closing does nothing.
            if (_cancelCallbackAction != null)
                _cancelCallbackAction();
            else if (_declineCallbackAction != null)
                _declineCallbackAction();
        }

        /// <summary>
        /// Does not call Reposition; every Display method reparents all three buttons and
        /// repositions anyway.
        /// </summary>
        private void RestoreButtonStates()
        {
            MessageboxConfirm.transform.parent = MainParent.transform;
            MessageboxDecline.transform.parent = MainParent.transform;
            MessageboxCancel.transform.parent = MainParent.transform;
        }
    }
}

/*
 * Builds a contact form that sends the current room, serialized, together with an HTML message to
 * a branch mailbox chosen from a fixed table. The host calls Initialize before the page is
 * enabled, which supplies the callbacks and the shared error panel that OnEnable then hides.
 * OnEnable also locates the storage provider and UI helper by object name and checks internet
 * access and the server protocol. Update keeps the submit button enabled only while last name,
 * email and branch are filled. OnSendEmailClick re-checks those fields, serializes the room and
 * hands it with CreateTemplateForEMail's body to the provider; on success it reports, calls the
 * save callback and opens a thank-you dialog.
 */
using FrontEnd.UnityGL.Interaction.Storage;
using FrontEnd.UnityGL.UI.StorageUI.Pages.Open;
using FrontEnd.UnityGL.UI.CustomControls;
using System;
using System.Collections.Generic;
using System.IO;
using Alpha;
using Prime31;
using UnityEngine;
using Priteza.WP;
using Priteza.WP.Serialization;
using Priteza.WP.ViewModel;
using GalmeRel.Measurements;

namespace FrontEnd.UnityGL.UI.StorageUI.Pages.Save
{
    public class ExtendedSendToEmailSavePage : MonoBehaviour, IStoragePage
    {
        /// <summary>
        /// Fills both the %TEMPLATE_TITLE% and the %EMAIL_HEADER% placeholders, so the title and
        /// the header of the message read the same.
        /// </summary>
        public const string EMAIL_TEMPLATE_TITLE = "Telbelix Project";
        /// <summary>
        /// Inserted as is into the HTML template, so the &lt;br&gt; stays a line break in the sent
        /// message.
        /// </summary>
        public const string EMAIL_FOOTER = "Best regards,<br>PriteZa team";

        /// <summary>
        /// Set by the cast in Initialize; its SaveCallback runs only after the provider reports a
        /// successful send.
        /// </summary>
        private SaveRoomUICallbacks _callbacks;
        private GenericParameters _genericParameters;
        private Frontend _frontend;
        private UiHelper _helper;
        /// <summary>
        /// Looked up again on every OnEnable from the object named "DataReader", so a scene without
        /// that object makes OnEnable fail.
        /// </summary>
        private PriteZa360StorageSaveProvider _provider;

        /// <summary>
        /// Form controls read by CreateTemplateForEMail; last name, email and branch are the three
        /// required fields checked in Update and OnSendEmailClick.
        /// </summary>
        public UIToggle IndividualConsultationCheckbox;
        public UIPopupList SalutationSelection;
        public UIInput FirstNameInput;
        public UIInput LastNameInput;
        public UIPopupList ReachabilitySelection;
        public UIPopupList BranchSelection;
        public UIInput PhoneNumberInput;
        public UIInput EmailInput;
        public UIInput CommentsInput;

        /// <summary>
        /// Its enabled state and colour are recomputed every frame by Update from the required
        /// fields.
        /// </summary>
        public GameObject SubmitButton;
        public GameObject InvalidProtocolPanel;
        public GameObject InternetRequiredPanel;
        public GameObject InvalidSymbolPanel;
        public GameObject ProgressIndicator;

        public string PageIconSpriteName
        {
            get { return "EMail"; }
        }

        public string PageName
        {
            get { return Localization.Get("UI_SAVE_SEND_TO_MAIL"); }
        }

        /// <summary>
        /// Keys are compared against BranchSelection.value after control characters are stripped,
        /// so each selectable branch entry must match a key here exactly; a value with no key makes
        /// the indexer in OnSendEmailClick throw KeyNotFoundException.
        /// </summary>
        readonly Dictionary<string, string> _branchEmails = new Dictionary<string, string>
        {
            {"telbelix Ahaus", "ahaus@showroom.example"},
            {"telbelix Bochum", "bochum@showroom.example"},
            {"telbelix Chemnitz-Neukirchen", "ausstellung-chemnitz@showroom.example"},
            {"telbelix Chemnitz-Röhrsdorf", "roehrsdorf@showroom.example"},
            {"telbelix Döbeln", "ausstellung-doebeln@showroom.example"},
            {"telbelix Dortmund", "dortmund@showroom.example"},
            {"telbelix Dresden", "dresden@showroom.example"},
            {"telbelix Duisburg", "duisburg@showroom.example"},
            {"telbelix Dülmen", "duelmen@showroom.example"},
            {"telbelix Düsseldorf", "duesseldorf@showroom.example"},
            {"telbelix Gütersloh", "guetersloh@showroom.example"},
            {"telbelix Hamm", "hamm@showroom.example"},
            {"telbelix Kleve", "kleve@showroom.example"},
            {"telbelix Leipzig", "leipzig@showroom.example"},
            {"telbelix Marl", "marl@showroom.example"},
            {"telbelix Mülheim", "muelheim@showroom.example"},
            {"telbelix Münster Loddenheide", "muenster@showroom.example"},
            {"telbelix Osnabrück", "osnabrueck@showroom.example"},
            {"telbelix Schwelm", "schwelm@showroom.example"},
            {"telbelix Wesel", "wesel@showroom.example"},
            {"telbelix Wuppertal", "wuppertal@showroom.example"},
            {"PriteZa", "developer@vendor.example"}
        };

        /// <summary>
        /// Stores the callbacks and shared parameters that OnEnable and OnSendEmailClick need;
        /// fileBrowser is not used here. The cast throws InvalidCastException if the callback is
        /// not a SaveRoomUICallbacks.
        /// </summary>
        public void Initialize(StorageCallbackBase callback, GenericParameters genericParameters, FileBrowserUI fileBrowser)
        {
            _callbacks = (SaveRoomUICallbacks)callback;
            _genericParameters = genericParameters;
        }

        public void Awake()
        {
            // When the warning flash tween ends, rewind it and hide the panel, so the next
            // rejected character starts the flash from the beginning again.
            InvalidSymbolPanel.GetComponent<TweenColor>().onFinished.Add(new EventDelegate(delegate{
                InvalidSymbolPanel.GetComponent<TweenColor>().ResetToBeginning();
                InvalidSymbolPanel.SetActive(false);
            }));
            // Every character typed into the email field passes through OnLoginValidate before it
            // is added.
            EmailInput.onValidate += OnLoginValidate;
        }



        /// <summary>
        /// Needs Initialize to have run first, because _genericParameters is only set there and is
        /// dereferenced below.
        /// </summary>
        public void OnEnable()
        {
            // Clears the salutation on each enable, so a reopened form does not carry the previous
            // choice.
            SalutationSelection.value = string.Empty;

            _provider = GameObject.Find("DataReader").GetComponent<PriteZa360StorageSaveProvider>();
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();

            _frontend = _helper.GetFrontend();

            // Hides any error left visible by an earlier page or attempt.
            _genericParameters.ErrorPanelObject.SetActive(false);

            // The protocol is only checked when online; offline, the internet-required panel is
            // shown and the protocol panel is left as it was.
            if (_frontend.InternetAvailable)
            {
                InternetRequiredPanel.SetActive(false);
                _provider.ValidateProtocol(delegate(bool protocolValid)
                {

                    // The callback may run after OnEnable returns, so the invalid-protocol panel
                    // can appear a moment after the page opens.
                    InvalidProtocolPanel.SetActive(!protocolValid);
                });
            }
            else
            {
                InternetRequiredPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Retry re-runs the whole enable sequence, including the object lookups and the protocol
        /// check.
        /// </summary>
        public void OnRetryButtonClick()
        {
            OnEnable();
        }

        /// <summary>
        /// Allows ASCII letters, digits, '.', '@', '_' and '-' except as the first character. For
        /// example, '-' at index 0 is refused while '-' at index 3 is kept, and '+' anywhere is
        /// refused. A refused character flashes the warning panel and returns (char)0, which makes
        /// the NGUI input drop it.
        /// </summary>
        private char OnLoginValidate(string text, int charIndex, char addedChar)
        {
            if (addedChar >= 'A' && addedChar <= 'Z') return addedChar;
            if (addedChar >= 'a' && addedChar <= 'z') return addedChar;
            if (addedChar >= '0' && addedChar <= '9') return addedChar;
            if ((addedChar == '-') && charIndex != 0) return addedChar;
            if (addedChar == '.') return addedChar;
            if (addedChar == '@') return addedChar;
            if (addedChar == '_') return addedChar;

            InvalidSymbolPanel.SetActive(true);
            InvalidSymbolPanel.GetComponent<TweenColor>().ResetToBeginning();
            InvalidSymbolPanel.GetComponent<TweenColor>().PlayForward();
            return (char)0;
        }

        /// <summary>
        /// Runs every frame, so the button follows the fields as they are typed or cleared.
        /// </summary>
        public void Update()
        {
            if(string.IsNullOrEmpty(LastNameInput.value) || 
                string.IsNullOrEmpty(EmailInput.value) ||
                string.IsNullOrEmpty(BranchSelection.value))
            {
                SubmitButton.GetComponent<SpriteColorToggle>().State = false;
                SubmitButton.GetComponent<UIButton>().isEnabled = false;
            }
            else
            {
                SubmitButton.GetComponent<SpriteColorToggle>().State = true;
                SubmitButton.GetComponent<UIButton>().isEnabled = true;
            }
        }

        public void OnSendEmailClick()
        {
            // Repeats Update's check, so the method does nothing when called with a required field
            // empty, whatever state the button is in.
            if (string.IsNullOrEmpty(LastNameInput.value) || 
                string.IsNullOrEmpty(EmailInput.value) ||
                string.IsNullOrEmpty(BranchSelection.value))
            {
                return;
            }

            // Shown before the send and hidden again in both the success and the failure callback.
            ProgressIndicator.SetActive(true);
            
            // Wraps the frontend's current room in a Document and serializes it into memory to get
            // the attachment bytes.
            Document document = new Document { Room = _frontend.Proxy.Room };
            MemoryStream stream = new MemoryStream();
            DocumentSerializer.SerializeDocument(document, stream);
            // Rewinding makes Read start at the first byte rather than wherever the serializer
            // left the position.
            stream.Position = 0;
            byte[] buf = new byte[stream.Length];
            stream.Read(buf, 0, buf.Length);

            // Strips Unicode control and format characters (\p{C}) from the selected branch text,
            // so an entry with a trailing invisible character still matches its dictionary key.
            string clearedBranch = System.Text.RegularExpressions.Regex.Replace(BranchSelection.value, @"\p{C}+", string.Empty);

            //No PDF
            _provider.SendEmail(_branchEmails[clearedBranch], StringExtensions.ToBase64String("telbelix Projekt aus ViPlan"),
                CreateTemplateForEMail(), buf, null, delegate
                {
                    // Success callback: hide progress, show a toast, notify the save callbacks and
                    // open the thank-you dialog, in that order.
                    ProgressIndicator.SetActive(false);
                    // %name% is blanked and %email% gets the branch text as displayed, not the
                    // cleaned key or the mailbox address.
                    EtceteraAndroid.showToast(
                        Localization.Get("UI_NOTIFICATION_EMAIL_SENT")
                            .Replace("%name%", string.Empty)
                            .Replace("%email%", BranchSelection.value),
                        false);
                    // The save callback runs before the dialog is opened.
                    _callbacks.SaveCallback();
                    UiHelper.Instance.DisplayDialog(new DialogParameters
                    {
                        Type = DialogParameters.DialogType.Message,
                        DialogConfirmButtonText = "OK",
                        DialogConfirmAction = delegate
                        {
                            // Confirming only closes the dialog; nothing else is triggered.
                            UiHelper.Instance.HideDialog();
                        },
                        DialogTitle = "",
                        DialogText = "Vielen Dank, dass Sie Ihre Badplanung an unsere Ausstellung übermittelt haben. Unsere Badexperten melden sich gerne in den nächsten 1-2 Tagen bei Ihnen."
                    });
                }, delegate
                {
                    // Failure callback: only the progress indicator is hidden; no message is shown
                    // and the save callback is not called.
                    ProgressIndicator.SetActive(false);
                }
            );
        }

        /// <summary>
        /// Fills the EMailTemplate resource with the fixed title, the contact details and the
        /// footer. Typed name, phone and comment text is escaped before it is inserted into HTML.
        /// </summary>
        private string CreateTemplateForEMail()
        {
            // The consultation line is added to the body only when the checkbox is ticked;
            // otherwise this stays empty and adds nothing.
            string consulting = string.Empty;
            if (IndividualConsultationCheckbox.value)
            {
                consulting =
                    "<b>Customer has requested individual consultation</b>" + "<br/>";
            }

            // Loads the text asset named "EMailTemplate" from Resources on every call; the
            // template must contain the placeholders replaced below.
            string template = Resources.Load<TextAsset>("EMailTemplate").text;

            string withTitle = template.Replace("%TEMPLATE_TITLE%", EMAIL_TEMPLATE_TITLE);
            withTitle = withTitle.Replace("%EMAIL_HEADER%", EMAIL_TEMPLATE_TITLE);
            // The body is salutation, first and last name, the consultation line, then phone,
            // email, reachability and comments, separated by <br/>. For example "Salutation First
            // Last has submitted a new project.<br/>Phone number: 123<br/>…" with any '&', '<' or
            // '>' in the escaped fields turned into entities.
            withTitle = withTitle.Replace("%EMAIL_BODY%",
                SalutationSelection.value + " " + System.Security.SecurityElement.Escape(FirstNameInput.value) + " " + System.Security.SecurityElement.Escape(LastNameInput.value) + " has submitted a new project." +
                "<br/>" +
                consulting +
                "Phone number: " + System.Security.SecurityElement.Escape(PhoneNumberInput.value) + "<br/>" +
                "E-Mail: " + EmailInput.value + "<br/>" +
                "Reachability: " + ReachabilitySelection.value + "<br/>" +
                "Comments: " + System.Security.SecurityElement.Escape(CommentsInput.value)
                );
            // Footer replacement is last; the result is passed to the provider as the HTML message
            // body.
            withTitle = withTitle.Replace("%EMAIL_FOOTER%", EMAIL_FOOTER);

            return withTitle;
        }
    }
}

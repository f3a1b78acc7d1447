/*
 * Emails the current room together with a floor-plan PDF to an address the user types, using the
 * project name in the subject and header. The host calls Initialize before enabling the page;
 * OnEnable then takes the shared provider instance, hides the error panel and checks internet and
 * protocol. OnSendEmailClick serializes the room first, then asks the frontend to render the floor
 * plan and sends both from inside that render callback, so the progress indicator stays up across
 * both asynchronous steps. CreateTemplateForEMail fills the resource template with the escaped
 * project name and an empty body.
 */
using FrontEnd.UnityGL.Interaction.Storage;
using System;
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
    public class SendToEmailSavePage : MonoBehaviour, IStoragePage
    {
        public const string EMAIL_TEMPLATE_TITLE = "ViPlan Project";
        public const string EMAIL_FOOTER = "Best regards,<br>PriteZa team";

        private SaveRoomUICallbacks _callbacks;
        private GenericParameters _genericParameters;
        private Frontend _frontend;
        private UiHelper _helper;
        private PriteZa360StorageSaveProvider _provider;

        /// <summary>
        /// Typed characters in EmailInput are filtered by OnLoginValidate; ProjectNameInput is
        /// unfiltered and is escaped only in the HTML header.
        /// </summary>
        public UIInput EmailInput;
        public UIInput ProjectNameInput;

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

        public void Initialize(StorageCallbackBase callback, GenericParameters genericParameters, FileBrowserUI fileBrowser)
        {
            _callbacks = (SaveRoomUICallbacks) callback;
            _genericParameters = genericParameters;
        }

        public void Awake()
        {
            // When the warning flash tween ends, rewind it and hide the panel so the next rejected
            // character flashes from the start.
            InvalidSymbolPanel.GetComponent<TweenColor>().onFinished.Add(new EventDelegate(delegate
            {
                InvalidSymbolPanel.GetComponent<TweenColor>().ResetToBeginning();
                InvalidSymbolPanel.SetActive(false);
            }));
            EmailInput.onValidate += OnLoginValidate;
        }


        /// <summary>
        /// Needs Initialize to have run first, because _genericParameters is only set there.
        /// </summary>
        public void OnEnable()
        {
            _provider = PriteZa360StorageSaveProvider.Instance;
            _helper = GameObject.Find("UI Root").GetComponent<UiHelper>();

            _frontend = _helper.GetFrontend();

            _genericParameters.ErrorPanelObject.SetActive(false);

            // The protocol is only checked when online; the result arrives in a callback and
            // toggles the invalid-protocol panel.
            if (_frontend.InternetAvailable)
            {
                InternetRequiredPanel.SetActive(false);
                _provider.ValidateProtocol(delegate(bool protocolValid)
                                               {

                                                   InvalidProtocolPanel.SetActive(!protocolValid);
                                               });
            }
            else
            {
                InternetRequiredPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Retry re-runs the whole enable sequence.
        /// </summary>
        public void OnRetryButtonClick()
        {
            OnEnable();
        }

        /// <summary>
        /// Accepts ASCII letters, digits, '.', '@', '_' and '-' except at index 0; for example
        /// "a-b" is accepted but a leading '-' or any '+' is refused with a warning flash and
        /// (char)0, which makes the NGUI input drop it.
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
            return (char) 0;
        }

        public void OnSendEmailClick(string email)
        {
            // Both the address and the project name are required; if either is empty nothing is
            // sent and no feedback is shown.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(ProjectNameInput.value))
            {
                return;
            }

            // Shown here and hidden in both the success and the failure callback of the send.
            ProgressIndicator.SetActive(true);
       
            // The room bytes are taken at click time, before the floor plan is rendered, and the
            // closure below uses them.
            Document document = new Document { Room = _frontend.Proxy.Room };
            MemoryStream stream = new MemoryStream();
            DocumentSerializer.SerializeDocument(document, stream);
            // Rewinding makes Read start at the first byte rather than wherever the serializer
            // left the position.
            stream.Position = 0;
            byte[] buf = new byte[stream.Length];
            stream.Read(buf, 0, buf.Length);


            // Renders the plan at 297 by 210 millimetres, like the floor-plan export page; the
            // email is only sent once this render callback runs.
            _frontend.Proxy.Actions.SaveUI.SaveFloorPlan(new Distance2(Distance.FromMM(297), Distance.FromMM(210)), delegate(MemoryStream dataStream)
                                                    {
                                                     // Sends the room bytes and the rendered plan stream
                                                     // together; the project name passes through
                                                     // StringExtensions.ToBase64String before being
                                                     // handed to the provider.
                                                     _provider.SendEmail(email, StringExtensions.ToBase64String(ProjectNameInput.value),
                                                      CreateTemplateForEMail(), buf, dataStream, delegate
                                                               {
                                                                   ProgressIndicator.SetActive(false);
                                                                   EtceteraAndroid.showToast(
                                                      Localization.Get("UI_NOTIFICATION_EMAIL_SENT").Replace("%name%", ProjectNameInput.value).Replace("%email%", email), false);
                                                                   // Save callback runs only after a successful send
                                                                   // and the toast.
                                                                   _callbacks.SaveCallback();
                                                               }, delegate
                                                                  {
                                                                      // Failure only hides the progress indicator; no
                                                                      // message is shown and the save callback is not
                                                                      // called.
                                                                      ProgressIndicator.SetActive(false);
                                                                  }
                                                      );
                                                    });
        }

        private string CreateTemplateForEMail()
        {
            // Loads the text asset named "EMailTemplate" from Resources on every call.
            string template = Resources.Load<TextAsset>("EMailTemplate").text;

            string withTitle = template.Replace("%TEMPLATE_TITLE%", EMAIL_TEMPLATE_TITLE);
            // The header is the title, a colon and the escaped project name; for example a project
            // named "Bath & Tiles" gives EMAIL_TEMPLATE_TITLE + ": Bath &amp; Tiles".
            withTitle = withTitle.Replace("%EMAIL_HEADER%", EMAIL_TEMPLATE_TITLE + ": " + System.Security.SecurityElement.Escape(ProjectNameInput.value));
            // The body placeholder is removed entirely, since the room and plan travel as
            // attachments.
            withTitle = withTitle.Replace("%EMAIL_BODY%", "");
            withTitle = withTitle.Replace("%EMAIL_FOOTER%", EMAIL_FOOTER);

            return withTitle;
        }
    }
}

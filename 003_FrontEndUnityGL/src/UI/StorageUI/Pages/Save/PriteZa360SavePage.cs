/*
 * Drives saving to an online account: each Enabled checks internet, then the server protocol, then
 * the stored token, and ends on the login panel, an error panel or the file browser listing the
 * account's files. GetProvider caches the shared provider instance in _priteza360Provider, which
 * Enabled, login and logout all use. OnLoginButtonClick repeats the token-valid path after a
 * successful login, while logout and retry run Enabled again to rebuild the panels from scratch.
 * Awake wires the two flashing warning panels to hide themselves when their tween ends and
 * attaches the login character filter.
 */
using FrontEnd.UnityGL.Interaction.Storage;
using System.Linq;
using Prime31;
using UnityEngine;


namespace FrontEnd.UnityGL.UI.StorageUI.Pages.Save
{
    public class PriteZa360SavePage : AbstractFileBrowserPage
    {
        private PriteZa360StorageSaveProvider _priteza360Provider;

        /// <summary>
        /// Warning, progress and state panels toggled by Enabled and the login flow; the two
        /// warning panels flash via a TweenColor.
        /// </summary>
        public GameObject InvalidPasswordPanel;
        public GameObject InvalidSymbolPanel;
        public GameObject LoginProgressPanel;
        public GameObject Priteza360InvalidProtocolPanel;
        public UIInput Priteza360LoginInput;
        public GameObject Priteza360LoginPanel;
        public GameObject Priteza360NoInternetPanel;
        public GameObject Priteza360ProcessingPanel;
        public GameObject LogoutButton;


        public override string PageIconSpriteName
        {
            get { return "SaveToCloud"; }
        }

        public override string PageName
        {
            get { return "PriteZa 360"; }
        }

        /// <summary>
        /// The browser and logout button start hidden and are shown only after a valid token or a
        /// successful login.
        /// </summary>
        protected override void Enabled()
        {
            FileBrowser.gameObject.SetActive(false);
            // Subscribed on every Enabled and unsubscribed in Disabled.
            FileBrowser.FileNameInputChanged += FileBrowserOnFileNameInputChanged;
            LogoutButton.SetActive(false);
            if (Frontend.InternetAvailable)
            {
                // The processing panel stays up until the token check reports, or until the
                // protocol check fails.
                Priteza360ProcessingPanel.SetActive(true);
                Priteza360NoInternetPanel.SetActive(false);
                // _priteza360Provider is set by GetProvider. This line needs that to have run
                // before Enabled, or it fails on null.
                _priteza360Provider.SaveErrorPanel.SetActive(false);
                LoginProgressPanel.SetActive(false);
                // The token is only checked once the protocol is reported valid; both checks
                // answer through callbacks that may run after Enabled returns.
                _priteza360Provider.ValidateProtocol(delegate(bool protocolValid)
                                                        {
                                                            if (protocolValid)
                                                            {
                                                                _priteza360Provider.ValidateToken(delegate(bool tokenValid)
                                                                                                     {
                                                                                                         // Processing is hidden whatever the token result is.
                                                                                                         Priteza360ProcessingPanel.SetActive(false);
                                                                                                         if (tokenValid)
                                                                                                         {
  
                                                                                                             // Token valid: drop login focus, show logout and the
                                                                                                             // browser with a cleared name field.
                                                                                                             Priteza360LoginInput.RemoveFocus();
                                                                                                             LogoutButton.SetActive(true);
                                                                                                             Priteza360LoginPanel.SetActive(false);
                                                                                                             FileBrowser.gameObject.SetActive(true);
                                                                                                             FileBrowser.FileNameInput.value = string.Empty;
                                                                                                             // An empty list is shown first so no earlier entries
                                                                                                             // remain while the account's files are fetched; the
                                                                                                             // callback below replaces it.
                                                                                                             FileBrowser.DisplayFileList(new FileData[0]);
                                                                                                             _priteza360Provider.GetAvailableFiles(delegate(System.Collections.Generic.IEnumerable<FileData> files)
                                                                                                                                                      {
                                                                                                                                                          FileBrowser.DisplayFileList(files.ToArray());
                                                                                                                                                      });
                                                                                                         }
                                                                                                         else
                                                                                                         {
                                                                                                             Priteza360LoginPanel.SetActive(true);
                                                                                                         }
                                                                                                     });
                                                            }
                                                            else
                                                            {
                                                                // Protocol invalid: the warning and the login panel
                                                                // are both shown, and processing is stopped.
                                                                Priteza360InvalidProtocolPanel.SetActive(true);
                                                                Priteza360LoginPanel.SetActive(true);
                                                                Priteza360ProcessingPanel.SetActive(false);
                                                            }
                                                        });
            }
            else
            {
                // Offline: the login panel is hidden and only the no-internet panel is shown; no
                // provider call is made.
                Priteza360LoginInput.RemoveFocus();
                Priteza360LoginPanel.SetActive(false);
                Priteza360NoInternetPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Also stores the instance in _priteza360Provider, which Enabled and the login and logout
        /// handlers rely on.
        /// </summary>
        internal override IFileSaveProvider GetProvider()
        {
            _priteza360Provider = PriteZa360StorageSaveProvider.Instance;
            return _priteza360Provider;
        }

        public void Awake()
        {
            // Each warning panel rewinds its flash tween and hides itself when the tween ends, so
            // the next flash starts from the beginning.
            InvalidPasswordPanel.GetComponent<TweenColor>().onFinished.Add(new EventDelegate(delegate
            {
                InvalidPasswordPanel.GetComponent<TweenColor>().ResetToBeginning();
                InvalidPasswordPanel.SetActive(false);	
            }));

            InvalidSymbolPanel.GetComponent<TweenColor>().onFinished.Add(new EventDelegate(delegate
            {
                InvalidSymbolPanel.GetComponent<TweenColor>().ResetToBeginning();
                InvalidSymbolPanel.SetActive(false);	
            }));

            // Every character typed into the login field passes through OnLoginValidate before it
            // is added.
            Priteza360LoginInput.onValidate += OnLoginValidate;
        }

        private void FileBrowserOnFileNameInputChanged(string s)
        {
        }

        /// <summary>
        /// Same filter as the email pages: ASCII letters, digits, '.', '@', '_' and '-' except as
        /// the first character; anything else flashes the symbol warning and returns (char)0 so the
        /// NGUI input drops it.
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

        public void OnLoginButtonClick(string login, string password)
        {
            // Updates the no-internet panel first, so an offline click shows that panel and then
            // does nothing else.
            CheckInternetConnection();
            if (Frontend.InternetAvailable)
            {
                // An empty login or password is ignored without any message.
                if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password))
                {
                    LoginProgressPanel.SetActive(true);
                    _priteza360Provider.Login(login, password, delegate(bool isLoggedIn)
                                                                  {
                                                                      LoginProgressPanel.SetActive(false);
                                                                      // Login succeeded: same panel changes and file
                                                                      // listing as the valid-token branch in Enabled.
                                                                      if (isLoggedIn)
                                                                      {
                                                                          Priteza360LoginPanel.SetActive(false);
                                                                          FileBrowser.gameObject.SetActive(true);
                                                                          FileBrowser.FileNameInput.value = string.Empty;
                                                                          FileBrowser.DisplayFileList(new FileData[0]);
                                                                          LogoutButton.SetActive(true);
                                                                          _priteza360Provider.GetAvailableFiles(delegate(System.Collections.Generic.IEnumerable<FileData> files)
                                                                                                                   {
                                                                                                                       FileBrowser.DisplayFileList(files.ToArray());
                                                                                                                   });
                                                                      }
                                                                      else
                                                                      {
                                                                          // Wrong credentials flash the password warning;
                                                                          // Awake's handler hides it again when the tween
                                                                          // ends.
                                                                          InvalidPasswordPanel.SetActive(true);
                                                                          InvalidPasswordPanel.GetComponent<TweenColor>().PlayForward();
                                                                      }
                                                                  });
                }
            }
        }

        /// <summary>
        /// Runs the base class teardown first, then stops the processing panel and removes the
        /// handler added in Enabled.
        /// </summary>
        protected override void Disabled()
        {
            base.Disabled();
            Priteza360ProcessingPanel.SetActive(false);
            FileBrowser.FileNameInputChanged -= FileBrowserOnFileNameInputChanged;
        }

        public void OnLogoutButtonClick()
        {
            // After logging out, Enabled runs the full internet, protocol and token sequence again
            // to decide which panels to show.
            _priteza360Provider.Logout();
            Enabled();
        }

        private void CheckInternetConnection()
        {
            Priteza360NoInternetPanel.SetActive(!Frontend.InternetAvailable);
        }

        /// <summary>
        /// Retry re-runs the full Enabled sequence.
        /// </summary>
        public void OnRetryButtonClick()
        {
            Enabled();
        }

        public void RegisterButtonClick()
        {
            // Opens the registration page in the system browser via Application.OpenURL.
            Application.OpenURL("https://storage360.example/Account/Register");
        }

        public void ForgotPasswordButtonClick()
        {
            // Opens the password recovery page in the system browser via Application.OpenURL.
            Application.OpenURL("https://storage360.example/Account/FogotPassword");
        }
    }
}

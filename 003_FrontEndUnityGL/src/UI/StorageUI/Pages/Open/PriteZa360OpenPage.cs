/*
 * Opens files from a cloud account through a shared provider instance and keeps the browser hidden
 * until the user is authenticated. Enabled checks for internet, then the provider's protocol, then
 * its stored token. The browser is shown and the remote list fetched only when both checks pass,
 * and otherwise a login or error panel appears instead. A successful login follows the same path,
 * and logout or retry run Enabled again from the start. A login-input filter and two flash panels
 * report rejected characters and failed logins.
 */
using FrontEnd.UnityGL.Interaction.Storage;
using System.Linq;
using UnityEngine;

namespace FrontEnd.UnityGL.UI.StorageUI.Pages.Open
{
    public class PriteZa360OpenPage : AbstractFileBrowserPage
    {
        private const int PROTOCOL_VERSION = 1;
        /// <summary>
        /// Holds the same object GetProvider returns, typed concretely for the login, token and
        /// protocol calls.
        /// </summary>
        private PriteZa360StorageSaveProvider _priteza360Provider;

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
        /// Runs on every enable, logout and retry, and hides the browser first so nothing is listed
        /// until the token is confirmed. The protocol check, token check and list fetch are nested
        /// provider callbacks.
        /// </summary>
        protected override void Enabled()
        {
            FileBrowser.gameObject.SetActive(false);
            FileBrowser.DisableBrowserButton(FileBrowser.OpenButton);
            FileBrowser.FileNameInputChanged += FileBrowserOnFileNameInputChanged;
            LogoutButton.SetActive(false);
            if (Frontend.InternetAvailable)
            {
                Priteza360ProcessingPanel.SetActive(true);
                Priteza360NoInternetPanel.SetActive(false);
                _priteza360Provider.SaveErrorPanel.SetActive(false);
                LoginProgressPanel.SetActive(false);
                _priteza360Provider.ValidateProtocol(protocolValid =>
                {
                    if (protocolValid)
                    {
                        _priteza360Provider.ValidateToken(tokenValid =>
                        {
                            // The processing panel is hidden as soon as the token answer arrives,
                            // whatever that answer is.
                            Priteza360ProcessingPanel.SetActive(false);
                            if (tokenValid)
                            {
                                Priteza360LoginInput.RemoveFocus();
                                Priteza360LoginPanel.SetActive(false);
                                LogoutButton.SetActive(true);
                                FileBrowser.gameObject.SetActive(true);
                                // Cleared before the fetch so stale rows stay hidden while the
                                // remote list loads.
                                FileBrowser.DisplayFileList(new FileData[] {});
                                _priteza360Provider.GetAvailableFiles(files =>
                                    FileBrowser.DisplayFileList(files.ToArray()));
                            }
                            else
                            {
                                Priteza360LoginPanel.SetActive(true);
                            }
                        });
                    }
                    else
                    {
                        // An invalid protocol shows its panel together with the login panel, and
                        // no token check is made.
                        Priteza360InvalidProtocolPanel.SetActive(true);
                        Priteza360LoginPanel.SetActive(true);
                        Priteza360ProcessingPanel.SetActive(false);
                    }
                });
            }
            else
            {
                // When offline, the login panel is hidden, the login input loses focus and no
                // provider call is made.
                Priteza360LoginInput.RemoveFocus();
                Priteza360LoginPanel.SetActive(false);
                Priteza360NoInternetPanel.SetActive(true);
            }
        }

        private void FileBrowserOnFileNameInputChanged(string s)
        {
        }

        internal override IFileSaveProvider GetProvider()
        {
            _priteza360Provider = PriteZa360StorageSaveProvider.Instance;
            return _priteza360Provider;
        }

        /// <summary>
        /// Each flash panel rewinds and hides itself when its tween finishes, so the next failure
        /// replays it from the start.
        /// </summary>
        public void Awake()
        {
            InvalidPasswordPanel.GetComponent<TweenColor>().onFinished.Add(
                new EventDelegate(
                    () =>
                    {
                        InvalidPasswordPanel.GetComponent<TweenColor>().ResetToBeginning();
                        InvalidPasswordPanel.SetActive(false);
                    }));
            InvalidSymbolPanel.GetComponent<TweenColor>().onFinished.Add(
                new EventDelegate(
                    () =>
                    {
                        InvalidSymbolPanel.GetComponent<TweenColor>().ResetToBeginning();
                        InvalidSymbolPanel.SetActive(false);
                    }));

            Priteza360LoginInput.onValidate += OnLoginValidate;
        }

        /// <summary>
        /// Accepts ASCII letters, digits, dot, '@', and a hyphen at any position except index 0.
        /// For example, the '-' in "-a" is rejected while the '-' in "a-b" is kept. A rejected
        /// character returns '\0' and flashes InvalidSymbolPanel.
        /// </summary>
        private char OnLoginValidate(string text, int charIndex, char addedChar)
        {
            if (addedChar >= 'A' && addedChar <= 'Z')
            {
                return addedChar;
            }
            if (addedChar >= 'a' && addedChar <= 'z')
            {
                return addedChar;
            }
            if (addedChar >= '0' && addedChar <= '9')
            {
                return addedChar;
            }
            if (addedChar == '-' && charIndex != 0)
            {
                return addedChar;
            }
            if (addedChar == '.')
            {
                return addedChar;
            }
            if (addedChar == '@')
            {
                return addedChar;
            }

            InvalidSymbolPanel.SetActive(true);
            InvalidSymbolPanel.GetComponent<TweenColor>().ResetToBeginning();

            InvalidSymbolPanel.GetComponent<TweenColor>().PlayForward();
            return '\0';
        }

        /// <summary>
        /// Refreshes the no-internet panel first, then logs in only when online and when both
        /// fields are non-empty. Success takes the same path as a valid token in Enabled, and
        /// failure plays the invalid-password flash.
        /// </summary>
        public void OnLoginButtonClick(string login, string password)
        {
            CheckInternetConnection();
            if (Frontend.InternetAvailable && !string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password))
            {
                LoginProgressPanel.SetActive(true);
                _priteza360Provider.Login(login, password, isLoggedIn =>
                {
                    LoginProgressPanel.SetActive(false);
                    if (isLoggedIn)
                    {
                        Priteza360LoginPanel.SetActive(false);
                        LogoutButton.SetActive(true);
                        FileBrowser.gameObject.SetActive(true);
                        FileBrowser.DisplayFileList(new FileData[] { });
                        _priteza360Provider.GetAvailableFiles(
                            files => FileBrowser.DisplayFileList(files.ToArray()));
                    }
                    else
                    {
                        InvalidPasswordPanel.SetActive(true);
                        InvalidPasswordPanel.GetComponent<TweenColor>().PlayForward();
                    }
                });
            }
        }

        /// <summary>
        /// Hides the processing panel in case the page is left while a check is still running.
        /// </summary>
        protected override void Disabled()
        {
            base.Disabled();
            Priteza360ProcessingPanel.SetActive(false);
            FileBrowser.FileNameInputChanged -= FileBrowserOnFileNameInputChanged;
        }

        /// <summary>
        /// Ends the session in the provider, then runs Enabled so the protocol and token are
        /// checked again from the start.
        /// </summary>
        public void OnLogoutButtonClick()
        {
            _priteza360Provider.Logout();
            Enabled();
        }

        /// <summary>
        /// Only updates the panel and does not change InternetAvailable.
        /// </summary>
        private void CheckInternetConnection()
        {
            Priteza360NoInternetPanel.SetActive(!Frontend.InternetAvailable);
        }

        public void OnRetryButtonClick()
        {
            Enabled();
        }

        /// <summary>
        /// Opens the account registration page in the system browser.
        /// </summary>
        public void RegisterButtonClick()
        {
            Application.OpenURL("https://cloud-storage.example/Account/Register");
        }

        public void ForgotPasswordButtonClick()
        {
            Application.OpenURL("https://cloud-storage.example/Account/FogotPassword");
        }
    }
}

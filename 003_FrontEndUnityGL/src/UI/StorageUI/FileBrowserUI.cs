/*
 * Presents files as a clickable list and passes the user's widget actions to a page controller as
 * plain C# events. Awake connects each button and the name input to an event that is raised only
 * when it has subscribers, so a page can attach and detach handlers without touching the widgets.
 * DisplayFileList destroys the rows it built last time and then creates one row per FileData. A
 * row click comes back through OnBrowserItemClick, which passes the selection to every row and
 * then raises FileSelectionChanged. Both text inputs share one character filter that rejects
 * symbols and flashes InvalidSymbolPanel, and the rename dialog reports the edited name through
 * RenameConfirmClicked.
 */
using FrontEnd.UnityGL.Interaction.Storage;
using FrontEnd.UnityGL.UI.Containers;
using FrontEnd.UnityGL.UI.Containers.Helpers;
using UnityEngine;

namespace FrontEnd.UnityGL.UI.StorageUI
{
    /// <summary>
    /// SelectionWindowHelper is required because DisplayFileList reads its GridPanel and
    /// ListElementPrefab on every call.
    /// </summary>
    [RequireComponent(typeof (SelectionWindowHelper))]
    public class FileBrowserUI : MonoBehaviour
    {
        public UIButton CancelButton;
        public UIButton DeleteButton;
        public UIInput FileNameInput;

        public GameObject InvalidSymbolPanel;
        public UIButton RenameButton;

        /// <summary>
        /// Rows built by the last DisplayFileList call, kept so the next call can destroy them and
        /// OnBrowserItemClick can reach each row.
        /// </summary>
        private readonly System.Collections.Generic.List<GameObject> _objectCollection =
            new System.Collections.Generic.List<GameObject>();

        public UIButton SaveButton;
        public UIButton OpenButton;

        public GameObject ProcessPanel;
        public UILocalize ProcessPanelTextLocalizationComponent;

        public UIInput RenameInput;
        public GameObject RenamePanel;

        public event System.Action<string> FileNameInputChanged;
        public event System.Action<FileData> FileSelectionChanged;
        public event System.Action SaveButtonClicked;
        public event System.Action OpenButtonClicked;
        public event System.Action CancelButtonClicked;
        public event System.Action RenameButtonClicked;
        public event System.Action DeleteButtonClicked;

        public event System.Action<string> RenameConfirmClicked;
        public event System.Action RenameCancelClicked;

        public void Awake()
        {
            // The same filter guards both inputs, so a name typed in the rename dialog follows the
            // same character rules as the main name field.
            FileNameInput.onValidate += OnFileNameValidate;
            RenameInput.onValidate += OnFileNameValidate;
            FileNameInput.onChange.Add(
                new EventDelegate(
                    () =>
                    {
                        if (FileNameInputChanged != null) FileNameInputChanged(FileNameInput.value);
                    }));
            RenameButton.onClick.Add(
                new EventDelegate(
                    () =>
                    {
                        if (RenameButtonClicked != null) RenameButtonClicked();
                    }));
            DeleteButton.onClick.Add(
                new EventDelegate(
                    () =>
                    {
                        if (DeleteButtonClicked != null) DeleteButtonClicked();
                    }));
            SaveButton.onClick.Add(
                new EventDelegate(
                    () =>
                    {
                        if (SaveButtonClicked != null) SaveButtonClicked();
                    }));
            OpenButton.onClick.Add(
                new EventDelegate(
                    () =>
                    {
                        if (OpenButtonClicked != null) OpenButtonClicked();
                    }));
            CancelButton.onClick.Add(
                new EventDelegate(
                    () =>
                    {
                        if (CancelButtonClicked != null) CancelButtonClicked();
                    }));
            // When the invalid-symbol flash finishes, the tween is rewound and the panel hidden,
            // so the next rejected character can replay it from the start.
            InvalidSymbolPanel.GetComponent<TweenColor>().onFinished.Add(
                new EventDelegate(
                    () =>
                    {
                        InvalidSymbolPanel.GetComponent<TweenColor>().ResetToBeginning();
                        InvalidSymbolPanel.SetActive(false);
                    }));
        }

        /// <summary>
        /// Rebuilds the list from scratch, so an empty array simply clears it. With three files,
        /// three rows are added under GridPanel, and then the grid is repositioned and the scroll
        /// view reset.
        /// </summary>
        public void DisplayFileList(FileData[] files)
        {
            foreach (GameObject gameObject in _objectCollection)
            {
                NGUITools.Destroy(gameObject);
            }
            _objectCollection.Clear();

            GameObject anchor = GetComponent<SelectionWindowHelper>().GridPanel;
            GameObject listElementPrefab = GetComponent<SelectionWindowHelper>().ListElementPrefab;
            foreach (FileData file in files)
            {
                GameObject row = NGUITools.AddChild(anchor, listElementPrefab);

                row.AddComponent<UIDragScrollView>();
                SaveBrowserFileItemContainer container = row.AddComponent<SaveBrowserFileItemContainer>();
                // The handler is passed by name as a string, so renaming OnBrowserItemClick also
                // requires changing this literal.
                container.Construct(file, this, "OnBrowserItemClick");

                _objectCollection.Add(row);
            }
            // Repositioning lays out the new children, and resetting the scroll view keeps it from
            // sitting at an offset left over from the previous list length.
            anchor.GetComponent<UIGrid>().Reposition();
            GetComponentInChildren<UIScrollView>().ResetPosition();
        }

        /// <summary>
        /// Every tracked row receives the clicked file's data before FileSelectionChanged is raised
        /// to the page.
        /// </summary>
        public void OnBrowserItemClick(FileData data)
        {
            foreach (GameObject gameObject in _objectCollection)
            {
                gameObject.GetComponent<SaveBrowserFileItemContainer>().SelectionChanged(data);
            }

            if (FileSelectionChanged != null) FileSelectionChanged(data);
        }

        /// <summary>
        /// A return of the added character accepts it, and a return of '\0' drops it. ASCII letters
        /// and digits pass, as do the extra code-point ranges and single code points listed below,
        /// plus hyphen, space, dot and underscore. Any other character, such as '/' or ':', is
        /// rejected and restarts the flash. The text and charIndex are ignored, so a character's
        /// position has no effect.
        /// </summary>
        private char OnFileNameValidate(string text, int charIndex, char addedChar)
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
            if (addedChar >= '\u0430' && addedChar <= '\u044F')
            {
                return addedChar;
            }
            if (addedChar >= '\u0410' && addedChar <= '\u042F')
            {
                return addedChar;
            }
            if (addedChar >= '\u00C0' && addedChar <= '\u00DF')
            {
                return addedChar;
            }
            if (addedChar >= '\u00E0' && addedChar <= '\u00FF')
            {
                return addedChar;
            }
            if (addedChar == '-')
            {
                return addedChar;
            }
            if (addedChar == ' ')
            {
                return addedChar;
            }
            if (addedChar == '.')
            {
                return addedChar;
            }
            if (addedChar == '\u0456')
            {
                return addedChar;
            }
            if (addedChar == '\u0457')
            {
                return addedChar;
            }
            if (addedChar == '\u0406')
            {
                return addedChar;
            }
            if (addedChar == '\u0407')
            {
                return addedChar;
            }
            if (addedChar == '_')
            {
                return addedChar;
            }
            // Rewinding before PlayForward restarts the flash even while an earlier one is still
            // running.
            InvalidSymbolPanel.SetActive(true);
            InvalidSymbolPanel.GetComponent<TweenColor>().ResetToBeginning();

            InvalidSymbolPanel.GetComponent<TweenColor>().PlayForward();
            return '\0';
        }

        /// <summary>
        /// Sets the NGUI enabled flag and the TextureColorToggle state together so the look matches
        /// the state, which means every browser button must carry a TextureColorToggle.
        /// </summary>
        public void DisableBrowserButton(UIButton button)
        {
            button.isEnabled = false;
            button.gameObject.GetComponent<CustomControls.TextureColorToggle>().State = false;
        }

        public void EnableBrowserButton(UIButton button)
        {
            button.isEnabled = true;
            button.gameObject.GetComponent<CustomControls.TextureColorToggle>().State = true;
        }

        /// <summary>
        /// Passes on whatever RenameInput holds, including an empty string, and leaves validation
        /// to the subscriber.
        /// </summary>
        public void RenameConfirmButtonClick()
        {
            if (RenameConfirmClicked != null) RenameConfirmClicked(RenameInput.value);
        }

        public void RenameCancelButtonClick()
        {
            if (RenameCancelClicked != null) RenameCancelClicked();
        }

        /// <summary>
        /// Prefills the rename field with the current name so the subscriber can spot an unchanged
        /// name by comparing the two.
        /// </summary>
        public void ShowRenameDialog()
        {
            RenamePanel.SetActive(true);
            RenameInput.value = FileNameInput.value;
        }

        public void HideRenameDialog()
        {
            RenamePanel.SetActive(false);
        }
    }
}

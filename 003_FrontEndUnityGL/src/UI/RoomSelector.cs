/*
 * Handles the quick room choice at start-up. If a TextAsset named PredefinedRoom exists in
 * Resources, its bytes are loaded as a saved room and the selector hides itself; otherwise it
 * stays visible until the T-shape button is clicked.
 */
using UnityEngine;

namespace FrontEnd.UnityGL.UI
{
    public class RoomSelector : MonoBehaviour
    {
        private Frontend _frontend;
        private UiHelper _helper;

        public void Start()
        {
            _helper = UnityEngine.GameObject.Find("UI Root").GetComponent<UiHelper>();
            _frontend = _helper.GetFrontend();

            var defaultSavedRoom = Resources.Load("PredefinedRoom") as TextAsset;

            if (defaultSavedRoom != null)
            {
                _frontend.Proxy.Actions.QuickRoomSelection.OnLoadSavedRoomButtonClick(defaultSavedRoom.bytes);
                gameObject.SetActive(false);
            }
        }

        public void OnTShapeRoomButtonClick()
        {
            _frontend.Proxy.Actions.QuickRoomSelection.OnTShapeRoomButtonClick();
            gameObject.SetActive(false);
        }
    }
}

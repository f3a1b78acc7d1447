using UnityEngine;

/// <summary>
/// On click, opens the label link under the last touch position through the hosting page's
/// OpenNewWindow function.
/// </summary>
public class URLOpener : MonoBehaviour
{
    public void OnClick()
    {
        var label = GetComponent<UILabel>();
        var urlAdress = label.GetUrlAtPosition(UICamera.lastWorldPosition);

        if (!string.IsNullOrEmpty(urlAdress))
        {
            Application.ExternalCall("OpenNewWindow", urlAdress);
        }
    }
}

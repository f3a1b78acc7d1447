/*
 * A pop-up length editor. Init either marks the container empty or loads it with the text parsed
 * as a distance using the invariant culture, and it remembers the text shape being edited. A
 * submit, from the input's onSubmit hook or from OnConfirm, raises OnSubmitted with that shape and
 * the container's value, then hides the widget.
 */
using Priteza.WP.Drawing.Shapes;
using System;
using System.Globalization;
using UnityEngine;
using Priteza.WP.Utils;
using FrontEnd.UnityGL.UI.Containers;

namespace FrontEnd.UnityGL.UI.IsolatedElements
{
    public class LengthInputWidget : MonoBehaviour
    {
        public LengthInputContainer ContainerObject;
        IUiAdapterShape<Text> _textShape;
        public event Action<IUiAdapterShape<Text>, GalmeRel.Measurements.Distance> OnSubmitted;

        public void Awake()
        {
            // NGUI calls the private OnSubmit by name through this delegate.
            EventDelegate del = new EventDelegate(this, "OnSubmit");
            ContainerObject.Digits.GetComponent<UIInput>().onSubmit.Add(del);
        }

        public void OnClick()
        {
            HideInput();
        }

        public void Init(IUiAdapterShape<Text> text, string theText)
        {
            if (string.IsNullOrEmpty(theText))
            {
                ContainerObject.SetEmpty(true);
            }
            else
            {
                var distance = DistanceParser.Parse(theText, CultureInfo.InvariantCulture);
                ContainerObject.SetLength(distance, true);
            }
            _textShape = text;         
            ContainerObject.IsSelected = true;            
        }

        public void OnConfirm()
        {
            OnSubmit();
        }

        public void HideInput()
        {
            // Every subscriber is dropped on hide, so callers must subscribe again each time the
            // widget is shown.
            OnSubmitted = null;
            gameObject.SetActive(false);
        }

        private void OnSubmit()
        {
            ContainerObject.OnDistanceInputChanged();
            OnSubmitted.Invoke(_textShape, ContainerObject.Value);
            HideInput();
        }
    }
}

/*
 * Drives an area field that code fills and that can be switched on and off. SetArea formats the
 * value with DistanceFormatter, and IsEnabled switches the input and its sprite toggle together.
 * The field never parses its text back.
 */
using System;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Dimensions;

namespace FrontEnd.UnityGL.UI.Containers
{
    public class AreaInputContainer: MonoBehaviour
    {
        public UIInput Digits;
        public SpriteColorToggle DigitsSpriteToggle;        

        public bool IsSelected
        {
            get
            {
                return Digits.isSelected;
            }
        }
        
        public bool IsEnabled
        {
            get
            {
                return Digits.enabled;
            }
            set
            {
                Digits.enabled = value;
                DigitsSpriteToggle.State = value;
            }
        }

        public void Clear()
        {
            Digits.value = String.Empty;
        }

        /// <summary>
        /// The area arrives as a Distance and is formatted in the current output units.
        /// </summary>
        public void SetArea(Distance area)
        {                       
            Digits.value = DistanceFormatter.GetCurrentUnitsAreaString(area, true);
        }

        public void OnSubmit(UIInput input)
        {
            input.RemoveFocus();
        }
    }
}

/*
 * Handles an angle entry field that has plus and minus buttons. Typed text is parsed as degrees
 * with invariant culture, and OnAngleChanged fires only when the result differs from the last
 * known angle. SetAngle writes rounded text and records the angle, and it can stop that write from
 * raising the event. Each button steps the stored angle by IncrementStepGrads degrees, wraps it at
 * ±360, clamps it to the configured limit, rewrites the text without raising an event and then
 * raises OnAngleChanged once.
 */
using System;
using System.Globalization;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using GalmeRel.Measurements;
using Angle = GalmeRel.Measurements.Angle;

namespace FrontEnd.UnityGL.UI.Containers
{
    public class AngleInputContainer : MonoBehaviour
    {
        public event Action<Angle> OnAngleChanged;

        /// <summary>
        /// "-" turns a limit off; any other value is parsed as degrees. Only the minus button uses
        /// the minimum and only the plus button uses the maximum.
        /// </summary>
        public string MinimumValue = "-";
        public string MaximumValue = "-";
        /// <summary>
        /// Parsed as a float on every click and applied as degrees.
        /// </summary>
        public string IncrementStepGrads = "10";
        
        public UIInput Digits;
        public SpriteColorToggle DigitsSpriteToggle;
        public SpriteColorToggle ButtonsSpriteToggle;
        
        /// <summary>
        /// Last angle accepted from typing, SetAngle or a button; the buttons step from this value,
        /// not from the text.
        /// </summary>
        private Angle _parsedAngle;
        /// <summary>
        /// True only while SetAngle writes text with suppression requested, so the input handler
        /// ignores that change.
        /// </summary>
        private bool _suppressEvent;

        public bool IsSelected
        {
            get { return Digits.isSelected; }
        }

        public void Clear()
        {
            Digits.value = String.Empty;
        }

        public void OnAngleInputChanged()
        {
            Angle parsedValue;
                
            // Text that fails to parse leaves the stored angle unchanged and raises nothing.
            if (Angle.TryParseDegrees(Digits.value, out parsedValue, CultureInfo.InvariantCulture))
            {
                if (!_suppressEvent)
                {
                    // Compared within float.Epsilon degrees, so typing the angle that is already
                    // stored raises no event.
                    if (!_parsedAngle.EpsilonEquals(parsedValue, Angle.FromDegrees(float.Epsilon)))
                    {
                        if (OnAngleChanged != null)
                        {
                            OnAngleChanged(parsedValue);
                        }

                        _parsedAngle = parsedValue;
                    }

                }
            }
        }

        public Angle Value
        {
            get
            {
                // Unlike the change handler, this parses the raw text with float.Parse, so empty
                // or non-numeric text throws instead of falling back.
                return Angle.FromDegrees(float.Parse(Digits.value, CultureInfo.InvariantCulture));
            }
        }

        public bool IsEnabled
        {
            get { return Digits.enabled; }
            set
            {
                Digits.enabled = value;
                DigitsSpriteToggle.State = value;
                ButtonsSpriteToggle.State = value;
                // All buttons under the buttons toggle's object are enabled or disabled together
                // with the field.
                UIButton[] buttons = ButtonsSpriteToggle.GetComponentsInChildren<UIButton>();
                foreach (var uiButton in buttons)
                {
                    uiButton.isEnabled = value;
                }
            }
        }

        public void SetAngle(Angle angle, bool suppressEvents = false)
        {
            _suppressEvent = suppressEvents;
            
            // Text is rounded to two decimals, for example 12.3456 shows as "12.35", while the
            // stored angle keeps the unrounded value.
            Digits.value = Math.Round(angle.ToDegrees(), 2).ToString(CultureInfo.InvariantCulture);
            _parsedAngle = angle;
            _suppressEvent = false;
        }

        public void OnPlusButtonClick()
        {
            if (!IsEnabled)
            {
                return;
            }
            float incrementAngle = float.Parse(IncrementStepGrads);

            _parsedAngle += Angle.FromDegrees(incrementAngle);

            // Wrapping comes before the maximum clamp: 355 + 10 = 365 becomes 5.
            if (_parsedAngle >= Angle.FromDegrees(360f))
            {
                _parsedAngle -= Angle.FromDegrees(360f);
            }
            if (MaximumValue != "-")
            {
                if (_parsedAngle > Angle.FromDegrees(float.Parse(MaximumValue)))
                {
                    _parsedAngle = Angle.FromDegrees(float.Parse(MaximumValue));
                }
            }
            // The event is raised even when clamping left the angle where it was.
            SetAngle(_parsedAngle, true);
            if (OnAngleChanged != null)
            {
                OnAngleChanged(_parsedAngle);
            }

        }

        public void OnMinusButtonClick()
        {
            if (!IsEnabled)
            {
                return;
            }
            float incrementAngle = float.Parse(IncrementStepGrads);
            _parsedAngle -= Angle.FromDegrees(incrementAngle);

            if (MinimumValue != "-")
            {
                if (_parsedAngle < Angle.FromDegrees(float.Parse(MinimumValue)))
                {
                    _parsedAngle = Angle.FromDegrees(float.Parse(MinimumValue));
                }
            }
            // Here the minimum clamp comes first and the wrap second: with no minimum, -355 - 10 =
            // -365 becomes -5.
            if (_parsedAngle <= Angle.FromDegrees(-360f))
            {
                _parsedAngle += Angle.FromDegrees(360f);
            }
            SetAngle(_parsedAngle, true);            
            if (OnAngleChanged != null)
            {
                OnAngleChanged(_parsedAngle);
            }
        }

        /// <summary>
        /// Dropping focus on submit ends editing of the field.
        /// </summary>
        public void OnSubmit(UIInput input)
        {
            input.RemoveFocus();
        }
    }
}

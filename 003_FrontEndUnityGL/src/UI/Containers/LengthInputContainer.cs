/*
 * Handles a distance entry field that knows about units and has plus and minus buttons. Typed text
 * is parsed by DistanceParser into ParsedDistance; unless suppressed, the value is then clamped to
 * optional limits and OnDistanceChanged is raised. SetLength writes formatted text and stores the
 * distance, and it can suppress the handler while doing so. The buttons step by an increment
 * chosen for the current units, clamp, rewrite the text without an event and raise
 * OnDistanceChanged once. Awake seeds default text silently, and Start fills the field from a
 * plugin event while it is selected.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Assets.PluginWrappers;
using FrontEnd.UnityGL.UI.CustomControls;
using UnityEngine;
using GalmeRel.Measurements;
using Priteza.WP;
using Priteza.WP.Utils;
using Priteza.WP.Views.TwoD.Dimensions;

namespace FrontEnd.UnityGL.UI.Containers
{
    public class LengthInputContainer : MonoBehaviour
    {
        public event Action<Distance> OnDistanceChanged;

        /// <summary>
        /// "-" turns a limit off; any other value is parsed by DistanceParser with invariant
        /// culture, so it may carry units.
        /// </summary>
        public string MinimumValue = "-";
        public string MaximumValue = "-";
        /// <summary>
        /// Step used when output units are imperial; metric uses IncrementStepMetric. Both are
        /// parsed again on every click.
        /// </summary>
        public string IncrementStepImperial = "4\"";
        public string IncrementStepMetric = "10";
        /// <summary>
        /// Defaults are written only when both the imperial and the metric default are non-empty.
        /// </summary>
        public string DefaultValueImperial = string.Empty;
        public string DefaultValueMetric = string.Empty;
        /// <summary>
        /// With metric output, text made only of digits gets the millimetre label appended before
        /// parsing, and SetLength formats with small units.
        /// </summary>
        public bool UseMilimetersInMetric;

        /// <summary>
        /// Held true through Awake, and during SetLength or SetEmpty when the caller asks for it.
        /// </summary>
        private bool _suppressEvents;
        public SpriteColorToggle ButtonsSpriteToggle;
        public UIInput Digits;
        public SpriteColorToggle DigitsSpriteToggle;

        /// <summary>
        /// Last accepted distance; the buttons step from it. Text that fails to parse leaves it
        /// unchanged.
        /// </summary>
        public Distance ParsedDistance { get; private set; }

        public bool IsEnabled
        {
            get { return Digits.enabled; }
            set
            {
                Digits.enabled = value;
                DigitsSpriteToggle.State = value;
                ButtonsSpriteToggle.State = value;
                UIButton[] buttons = ButtonsSpriteToggle.GetComponentsInChildren<UIButton>();
                foreach (var uiButton in buttons)
                {
                    uiButton.isEnabled = value;
                }
            }
        }

        public bool IsSelected
        {
            get { return Digits.isSelected; }
            set { Digits.isSelected = value; }
        }

        public Distance Value
        {
            get { return ParsedDistance; }
        }

        public void Start()
        {
            // Distances from the plugin event update a field only while it has focus.
            DistanceMeterPluginManager.SubscribeToEvent<Distance>("DistanceRecieved", (t) =>
            {

                if (IsSelected)
                {
                    SetLength(t);
                }
            });
        }

        public void Awake()
        {
            // The first parse stores ParsedDistance from whatever text the field starts with,
            // without applying limits or raising the event.
            _suppressEvents = true;
            if (!string.IsNullOrEmpty(DefaultValueImperial) && !string.IsNullOrEmpty(DefaultValueMetric))
            {
                if (Settings.OutputUnits == Settings.Units.Imperial)
                {
                    Digits.value = DefaultValueImperial;
                }
                else
                {
                    Digits.value = DefaultValueMetric;
                }
            }

            OnDistanceInputChanged();
            _suppressEvents = false;
        }

        /// <summary>
        /// The tag goes on the input's game object, not on this container.
        /// </summary>
        public void SetTag(string newTag)
        {
            Digits.gameObject.tag = newTag;
        }

        public void Clear()
        {
            Digits.value = string.Empty;
        }

        public void OnDistanceInputChanged()
        {
            if (UseMilimetersInMetric && Settings.OutputUnits == Settings.Units.Metric)
            {
                // For example "250" becomes "250" plus a space and the localized mm label, so it
                // parses in millimetres; text that already has a unit is left alone.
                if (Regex.IsMatch(Digits.value, @"^[0-9]+$", RegexOptions.CultureInvariant))
                {
                    Digits.value += " " + Priteza.WP.Localization.Get("CORE_DIMENSIONS_UNITS_MM");
                }
            }
            Distance parsedValue;

            if (DistanceParser.TryParse(Digits.value, out parsedValue, CultureInfo.InvariantCulture))
            {
                // While suppressed, the limits and the event are skipped.
                ParsedDistance = parsedValue;
                if (!_suppressEvents)
                {
                    if (MinimumValue != "-")
                    {
                        // A clamped value is written back to the text, and the event then carries
                        // it: with a minimum of "10", typing 5 (in the same units) yields 10.
                        if (ParsedDistance < DistanceParser.Parse(MinimumValue, CultureInfo.InvariantCulture))
                        {
                            ParsedDistance = DistanceParser.Parse(MinimumValue, CultureInfo.InvariantCulture);
                            SetLength(ParsedDistance);
                        }
                    }
                    if (MaximumValue != "-")
                    {
                        if (ParsedDistance > DistanceParser.Parse(MaximumValue, CultureInfo.InvariantCulture))
                        {
                            ParsedDistance = DistanceParser.Parse(MaximumValue, CultureInfo.InvariantCulture);
                            SetLength(ParsedDistance);
                        }
                    }
                    if (OnDistanceChanged != null)
                    {
                        OnDistanceChanged(ParsedDistance);
                    }
                }
            }
        }

        public void OnSubmit(UIInput input)
        {
            input.RemoveFocus();
        }

        public void OnPlusButtonClick()
        {
            if (!IsEnabled)
            {
                return;
            }
            Distance incrementDistance;
            if (Settings.OutputUnits == Settings.Units.Metric)
            {
                incrementDistance = DistanceParser.Parse(IncrementStepMetric, CultureInfo.InvariantCulture);
            }
            else
            {
                incrementDistance = DistanceParser.Parse(IncrementStepImperial, CultureInfo.InvariantCulture);
            }

            // The plus button caps at Settings.DistanceMaximumValue first and then at MaximumValue
            // when one is set.
            ParsedDistance = (Settings.DistanceMaximumValue < (ParsedDistance + incrementDistance)) ? Settings.DistanceMaximumValue : ParsedDistance + incrementDistance;
            
            if (MaximumValue != "-")
            {
                if (ParsedDistance > DistanceParser.Parse(MaximumValue, CultureInfo.InvariantCulture))
                {
                    ParsedDistance = DistanceParser.Parse(MaximumValue, CultureInfo.InvariantCulture);
                }
            }
            SetLength(ParsedDistance, true);
            if (OnDistanceChanged != null)
            {
                OnDistanceChanged(ParsedDistance);
            }
        }

        public void OnMinusButtonClick()
        {
            if (!IsEnabled)
            {
                return;
            }
            Distance incrementDistance;
            if (Settings.OutputUnits == Settings.Units.Metric)
            {
                incrementDistance = DistanceParser.Parse(IncrementStepMetric, CultureInfo.InvariantCulture);
            }
            else
            {
                incrementDistance = DistanceParser.Parse(IncrementStepImperial, CultureInfo.InvariantCulture);
            }
            // No lower bound applies here unless MinimumValue is set.
            ParsedDistance -= incrementDistance;

            if (MinimumValue != "-")
            {
                if (ParsedDistance < DistanceParser.Parse(MinimumValue, CultureInfo.InvariantCulture))
                {
                    ParsedDistance = DistanceParser.Parse(MinimumValue, CultureInfo.InvariantCulture);
                }
            }
            // Text is written with suppression, and the event is raised once, even when clamping
            // left the value unchanged.
            SetLength(ParsedDistance, true);

            if (OnDistanceChanged != null)
            {
                OnDistanceChanged(ParsedDistance);
            }
        }

        /// <summary>
        /// UseMilimetersInMetric decides which formatter is used; the suppression flag is always
        /// cleared afterwards.
        /// </summary>
        public void SetLength(Distance length, bool suppressEvents = false)
        {
            _suppressEvents = suppressEvents;
            if (UseMilimetersInMetric)
            {
                Digits.value = DistanceFormatter.GetCurrentSmallUnitsDimensionString(length, true);
            }
            else
            {
                Digits.value = DistanceFormatter.GetCurrentUnitsDimensionString(length, true);
            }
            ParsedDistance = length;
            _suppressEvents = false;
        }

        /// <summary>
        /// Resetting to Distance.Zero makes the next button step start from zero.
        /// </summary>
        public void SetEmpty(bool suppressEvents = false)
        {
            _suppressEvents = suppressEvents;
            Digits.value = string.Empty;
            ParsedDistance = Distance.Zero;
            _suppressEvents = false;
        }
    }
}

using System;

namespace Priteza.WP.Animations
{
    /// <summary>
    ///     Common interface for all animations.
    /// </summary>
    public interface IAnimation : IClockListener
    {
        /// <summary>
        ///     Gets the property descriptor of this animation.
        /// </summary>
        AnimationPropertyDescriptor PropertyDescriptor { get; }

        /// <summary>
        ///     Gets the current state of the animation.
        /// </summary>
        AnimationState State { get; }
    }

    /// <summary>
    ///     An interface that can receive clock ticks.
    /// </summary>
    public interface IClockListener
    {
        /// <summary>
        ///     Called when a clock event indicates that a new time moment is in the past.
        /// </summary>
        /// <param name="time">The new time moment.</param>
        void OnTick(DateTime time);
    }

    /// <summary>
    ///     Easing function implemetations must implement this interface.
    /// </summary>
    public interface IEasingFunction
    {
        /// <summary>
        ///     Eases a normalized time.
        /// </summary>
        /// <param name="normalizedTime">Normalized time from the [0, 1] interval.</param>
        /// <returns>Eased time. May occur outside the [0, 1] interval.</returns>
        double Ease(double normalizedTime);
    }

    /// <summary>
    ///     Common interface for animation types.
    /// </summary>
    public interface IValueAnimator<T>
    {
        /// <summary>
        /// t is the eased time. It may fall outside [0, 1] when the easing function overshoots.
        /// </summary>
        T GetAt(double t);
    }

    /// <summary>
    ///     The playback status of an animation.
    /// </summary>
    public enum AnimationState
    {
        /// <summary>
        ///     The animation has not yet started to play.
        /// </summary>
        NotStarted,

        /// <summary>
        ///     The animation is playing.
        /// </summary>
        Running,

        /// <summary>
        ///     The animation has completed.
        /// </summary>
        Completed
    }

    /// <summary>
    ///     The way an easing function should be applied to an animation.
    /// </summary>
    public enum EasingMode
    {
        /// <summary>
        ///     The easing function should be applied at the beginning of the animation.
        /// </summary>
        EaseIn,

        /// <summary>
        ///     The easing function should be applied at the end of the animation.
        /// </summary>
        EaseOut,

        /// <summary>
        ///     The easing function should be applied at the beginning and at the end of the
        ///     animation.
        /// </summary>
        EaseInOut,
    }

    /// <summary>
    /// A generic interface that describes a typed animation.
    /// </summary>
    /// <typeparam name="TProperty">The type of the animated property.</typeparam>
    public interface IAnimation<TProperty> : IAnimation, IClockListener
    {
        IValueAnimator<TProperty> Animator { get; }
    }
}

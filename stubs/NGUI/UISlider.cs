// Stands in for NGUI's UISlider: a progress bar the user drags; its value is UIProgressBar's.
public class UISlider : UIProgressBar
{
}

// Stand-in for the NGUI UI library (UISlider): a progress bar the player drags; its value is set by the example.
public class UISlider : UIProgressBar
{
}

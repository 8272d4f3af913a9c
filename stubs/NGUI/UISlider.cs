// Stand-in for NGUI's UISlider: a progress bar the user may drag (dragging is not done here).
public class UISlider : UIProgressBar
{
}

// Stand-in for NGUI: a scroll bar, a slider whose thumb shows a scroll view's position. Nothing is drawn.
public class UIScrollBar : UISlider
{
	// Brings the drawn thumb up to the value: nothing is drawn here.
	public void ForceUpdate() { }
}

/*
 * Drawing contract for a horizontal scroll bar. Each method paints one part (track, thumb, grip,
 * left and right track sections, or an arrow button) onto a Graphics within a Rectangle, in a
 * visual-styles state.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace FENLAVIK.UI.Component.ScrollBar
{
	public interface IScrollBarRenderer
	{
		void DrawHorizontalTrack(Graphics graphics, Rectangle rectangle, ScrollBarState thumbState);

		void DrawHorizontalThumb(Graphics graphics, Rectangle rectangle, ScrollBarState thumbState);

		void DrawHorizontalThumbGrip(Graphics graphics, Rectangle rectangle, ScrollBarState thumbState);

		void DrawLeftHorizontalTrack(Graphics graphics, Rectangle rectangle, ScrollBarState state);

		void DrawRightHorizontalTrack(Graphics graphics, Rectangle rectangle, ScrollBarState state);

		/// <summary>
		/// Arrow buttons use ScrollBarArrowButtonState, whose values encode the direction as well
		/// as the state, so one method covers every button.
		/// </summary>
		void DrawArrowButton(Graphics graphics, Rectangle rectangle, ScrollBarArrowButtonState buttonState);
	}
}

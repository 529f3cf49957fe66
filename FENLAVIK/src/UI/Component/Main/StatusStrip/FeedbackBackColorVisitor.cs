/*
 * Picks a colour for each kind of feedback: GetColor passes this visitor to the feedback's Accept
 * method, and the overloads below return gray, black, green, orange or red.
 */
using FENLAVIK.Models.Data.DataLink.Feedbacks;
using System.Drawing;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    public class FeedbackBackColorVisitor : IFeedbackVisitor<Color>
    {
        public Color GetColor(Feedback feedback) => feedback.Accept(this);
        public Color Visit(Inactive feedback) => Color.Gray;
        public Color Visit(Default feedback) => Color.Black;
        public Color Visit(Ok feedback) => Color.Green;
        public Color Visit(Warning feedback) => Color.Orange;
        public Color Visit(Alarm feedback) => Color.Red;
    }
}

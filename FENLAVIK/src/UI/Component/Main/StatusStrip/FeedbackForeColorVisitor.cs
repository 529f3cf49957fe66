/*
 * Gives a colour for each kind of feedback through the feedback's Accept method, as the
 * back-colour visitor does; every overload returns white, whatever the kind.
 */
using FENLAVIK.Models.Data.DataLink.Feedbacks;
using System.Drawing;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    internal class FeedbackForeColorVisitor : IFeedbackVisitor<Color>
    {
        public Color GetColor(Feedback feedback) => feedback.Accept(this);
        public Color Visit(Inactive feedback) => Color.White;
        public Color Visit(Default feedback) => Color.White;
        public Color Visit(Ok feedback) => Color.White;
        public Color Visit(Warning feedback) => Color.White;
        public Color Visit(Alarm feedback) => Color.White;
    }
}
